using UnityEngine;

/// <summary>
/// Appear effect that trails the player at a fixed 35 units ahead, locked to the lane line it
/// spawned on.
/// </summary>
public class BossAppearEffect : ObjectBase
{
    protected GameObject m_player;
    protected BossControl.Direction Dir;
    protected float m_basePos;

    // Use this for initialization
    void Start()
    {
        m_player = GameObject.Find("Player");
        // The player's world heading, rounded to whole degrees and normalised to 0..359 (its local
        // yaw stays 0 in the frame that turns with it at corners); only right angles match a
        // case, so any other heading leaves Dir at its default E_UP and m_basePos at 0.
        int iAngle = Mathf.RoundToInt(m_player.transform.eulerAngles.y);
        iAngle += 360;
        iAngle %= 360;
        switch (iAngle)
        {
            case 0:
                Dir = BossControl.Direction.E_UP;
                // Running along z keeps x fixed as the lane line; along x keeps z fixed.
                m_basePos = transform.position.x;
                break;

            case 90:
                Dir = BossControl.Direction.E_RIGHT;
                m_basePos = transform.position.z;
                break;

            case 180:
                Dir = BossControl.Direction.E_DOWN;
                m_basePos = transform.position.x;
                break;

            case 270:
                Dir = BossControl.Direction.E_LEFT;
                m_basePos = transform.position.z;
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        updatePosition();
    }

    private void updatePosition()
    {
        if (m_player == null)
        {
            m_player = GameObject.Find("Player");
        }

        if (m_player != null)
        {
            Vector3 pos = transform.position;
            Vector3 forward = m_player.transform.TransformDirection(Vector3.forward);
            // A target point 35 units in front of the player.
            Vector3 targetPos = m_player.transform.position + forward * 35.0f;
            targetPos.y = pos.y;
            switch (Dir)
            {
                case BossControl.Direction.E_UP:
                    targetPos.x = m_basePos;
                    pos.z = targetPos.z;
                    break;

                case BossControl.Direction.E_DOWN:
                    targetPos.x = m_basePos;
                    pos.z = targetPos.z;
                    break;

                case BossControl.Direction.E_RIGHT:
                    targetPos.z = m_basePos;
                    pos.x = targetPos.x;
                    break;

                case BossControl.Direction.E_LEFT:
                    targetPos.z = m_basePos;
                    pos.x = targetPos.x;
                    break;
            }
            // Lerp factor deltaTime*2 eases sideways toward the lane line, while the running axis
            // was already snapped to the target so it never lags behind the player.
            transform.position = Vector3.Lerp(pos, targetPos, Time.deltaTime * 2.0f);
        }
    }
}
