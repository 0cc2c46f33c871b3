/*
 * Moves a spawned boss projectile and removes it once it falls behind the player. Start reads the
 * player's heading, rounded to whole degrees and wrapped into 0..359. For the object named
 * Boss_bullet it then tweens the object 72 units along the world axis back toward the player. The
 * object named daoju_40006 instead sinks 5 units. Update re-reads the heading each frame and
 * destroys the object once it lies more than 5 units behind the player along that heading.
 */
using UnityEngine;

public class BossBullet : ObjectBase
{
    protected GameObject m_player;

    // Use this for initialization
    void Start()
    {
        m_player = GameObject.Find("Player");
        int iAngle = (Mathf.RoundToInt(m_player.transform.eulerAngles.y) + 360) % 360;
        if (gameObject.name == "Boss_bullet")
        {
            string axis = "z";
            float speed = 3.0f;
            // Only exact right angles match a case; any other heading keeps the defaults, so the
            // bullet moves +72 along z.
            switch (iAngle)
            {
                case 0:
                    axis = "z";
                    speed = -speed;
                    break;

                case 90:
                    axis = "x";
                    speed = -speed;
                    break;

                case 180:
                    axis = "z";
                    break;

                case 270:
                    axis = "x";
                    break;
            }
            // MoveBy with "speed" means units per second, so 72 units at speed 3 takes 24 seconds;
            // the sign goes on the amount, as a negative speed would give a negative time.
            iTween.MoveBy(gameObject, iTween.Hash(axis, 72 * Mathf.Sign(speed), "speed", Mathf.Abs(speed)));
        }
        else if (gameObject.name == "daoju_40006")
        {
            iTween.MoveBy(gameObject, iTween.Hash("y", -5, "speed", 15.0f, "easetype", iTween.EaseType.linear));
        }
    }
    
    // Update is called once per frame
    void Update()
    {
        if (m_player == null)
        {
            m_player = GameObject.Find("Player");
        }
        int iAngle = (Mathf.RoundToInt(m_player.transform.eulerAngles.y) + 360) % 360;
        Vector3 pos = transform.position;
        Vector3 playerPos = m_player.transform.position;
        // At heading 0 the player runs toward +z, so a bullet is behind once its z drops below the
        // player's z minus 5; 180 mirrors this, and 90 and 270 do the same on x.
        switch (iAngle)
        {
            case 0:
                if (pos.z < playerPos.z - 5.0f)
                {
                    Destroy(gameObject);
                }
                break;

            case 90:
                if (pos.x < playerPos.x - 5.0f)
                {
                    Destroy(gameObject);
                }
                break;

            case 180:
                if (pos.z > playerPos.z + 5.0f)
                {
                    Destroy(gameObject);
                }
                break;

            case 270:
                if (pos.x > playerPos.x + 5.0f)
                {
                    Destroy(gameObject);
                }
                break;
        }
    }
}
