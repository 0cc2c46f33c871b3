/*
 * Runs a character's idle/gexing animation cycle and its walks onto and off the screen. init
 * caches the Animation on the child "role". IdleAction and GexingAction then schedule each other
 * through Invoke: idle waits a GamePlugin.Random(2,5) delay, and gexing lasts getxingFrame/30
 * seconds. MoveIn and GoAway pick a walk action and a per-frame x step that Update applies, and
 * the stored callback fires once the x position leaves its range. For the "doulong" app, particle
 * objects are switched on and off with the gexing state.
 */
using UnityEngine;
using System;
using SimpleFramework;

public class RoleAction : ObjectBase{

	public GameObject m_oldGexingPart;

	public GameObject m_newGexingPart;

	public GameObject[] gexingParticles;

	/// <summary>
	/// A frame count at 30 fps: a value of 45 gives 1.5 seconds of gexing.
	/// </summary>
	public float getxingFrame = 0;

	public delegate void RoleCallback(GameObject person);

	public RoleCallback Callback;

	public enum AniAction
	{
		E_Idle,
		E_Fun,
		E_Leftwalk,
		E_Rightwalk,
	}

	public enum MoveDir
	{
		E_Idle,
		E_Left,
		E_Right,
		E_Max,
	}

	/// <summary>
	/// Indexed by the numeric value of AniAction, so the names must follow the enum order Idle,
	/// Gexing, LeftWalk, RightWalk.
	/// </summary>
	protected string[] AnimationNames;

	protected AniAction m_action;

	protected Animation m_ani;

	protected float m_move;	

	protected float MOVESPEED = 10f;

	protected float MOVEDISTANCE = 400f;
	
	void Start () {
        init();
	}

    void OnEnable()
    {
        init();
    }

    void init()
    {
        // OnEnable runs before Start, so the first init builds the name table and caches m_ani.
        // Start and later re-enables then find m_ani set and start the idle cycle.
        if (m_ani != null)
        {
            IdleAction();
        }
        else
        {
            string[] names = {
                "Idle",
                "Gexing",
                "LeftWalk",
                "RightWalk"
            };

            AnimationNames = new string[names.Length];
            for (int i = 0; i < names.Length; ++i)
            {
                AnimationNames[i] = names[i];
            }

            m_action = AniAction.E_Idle;

            Transform role = transform.FindChild("role");

            m_ani = (Animation)role.GetComponent(typeof(Animation));
        }

    }

    void OnDisable()
    {
    }

	
	void Update () {
		Vector3 position = Vector3.zero;
		// Idle and gexing return early, so the range check below runs only while walking.
		switch (m_action)
		{
		case AniAction.E_Idle:
			return;
		case AniAction.E_Fun:
			return;
		case AniAction.E_Leftwalk:
			position = transform.localPosition;         
			position.x += m_move;
			transform.localPosition = position;
			break;
		case AniAction.E_Rightwalk:
			position = transform.localPosition;     
			position.x += m_move;
			transform.localPosition = position;
			break;
		}

		// MoveIn(E_Left) starts at -400 and adds 10 per frame, so the callback fires at x = 0,
		// after 40 frames. GoAway from 0 triggers it at |x| = 410.
		if (Mathf.Abs (position.x) < MOVESPEED || Mathf.Abs (position.x) > MOVEDISTANCE)
		{
			animationCallback();
		}
	}

	void GexingAction()
	{
		// Clears any pending timer, since setIdle also calls this method directly.
		CancelInvoke ("GexingAction");

		m_action = AniAction.E_Fun;
        playAction(m_action);

		float time = getxingFrame / 30f;
        if (AppConst.AppName == "doulong")
        {
            playGexingParticles();
        }
		Invoke ("IdleAction", time);
		
		Debug.Log ("GexingAction time = "+time);
	}
	
	void IdleAction()
	{
		CancelInvoke ("IdleAction");

		m_action = AniAction.E_Idle;
        playAction(m_action);
        if (AppConst.AppName == "doulong")
        {
            stopGexingParticles();
        }
		float time = GamePlugin.Random (2,5);
		Invoke ("GexingAction",time);
		
		Debug.Log ("IdleAction time = "+time);
	}

	public void setIdle()
	{
		Vector3 position = transform.localPosition;
		position.x = 0;	
		transform.localPosition = position;
		GexingAction ();
	}

	/// <summary>
	/// IdleAction plays idle and schedules gexing; the two cancels below drop that timer, leaving
	/// the character idle with no cycle.
	/// </summary>
	public void Stop()
	{
		IdleAction ();
		
		CancelInvoke ("IdleAction");
		CancelInvoke ("GexingAction");

        if (AppConst.AppName == "doulong")
        {
            stopGexingParticles();
        }
	}

	public void GoAway(MoveDir dir,RoleCallback callback)
	{
		// With no argument, every pending Invoke on this behaviour is cancelled, which ends the
		// idle/gexing cycle.
		CancelInvoke ();

        if (AppConst.AppName == "doulong")
        {
            stopGexingParticles();
        }

        float speed = MOVESPEED;
		// Directions other than left and right leave m_action and m_move unchanged.
		switch (dir) {
		case MoveDir.E_Left:
			m_action = AniAction.E_Rightwalk;
			m_move = speed;
			break;
		case MoveDir.E_Right:
			m_action = AniAction.E_Leftwalk;
			m_move = -speed;
			break;
		}

        playAction(m_action);

        Callback = callback;
	}

	public void MoveIn(MoveDir dir, RoleCallback callback)
	{
        Vector3 position = transform.localPosition;

        float speed = MOVESPEED;
		float distance = MOVEDISTANCE;

		switch (dir) {
		case MoveDir.E_Left:
			m_action = AniAction.E_Rightwalk;
			position.x = -distance;
			m_move = speed;
			break;
		case MoveDir.E_Right:
			m_action = AniAction.E_Leftwalk;
			position.x = distance;
			m_move = -speed;
			break;
		// Other directions return without moving the character or storing the callback.
		default:        	
			return;
		}

		transform.localPosition = position;

        playAction(m_action);

		Callback = callback;
	}

	/// <summary>
	/// The callback is cleared after one call, but m_action is left as it was, so Update keeps
	/// moving the character until something changes the action.
	/// </summary>
	void animationCallback()
	{
		if (Callback != null)
		{
			Callback(gameObject);
			Callback = null;
		}
	}

    void playAction(AniAction action)
    {
        int index = Convert.ToInt32(action);
        m_ani.CrossFade(AnimationNames[index]);
        // m_newGexingPart must also be assigned whenever m_oldGexingPart is.
        if (m_oldGexingPart != null)
        {
            if (action == AniAction.E_Fun)
            {
                m_oldGexingPart.SetActive(false);
                m_newGexingPart.SetActive(true);
                Animation fadeinAni = m_newGexingPart.GetComponent<Animation>();
                string aniName = "Gexingadd";
                // Stop followed by Play restarts the clip from its beginning.
                fadeinAni.Stop(aniName);
                fadeinAni.Play(aniName);
            }
            else
            {
                m_oldGexingPart.SetActive(true);
                m_newGexingPart.SetActive(false);
            }
        }
    }

    public void personButtonClick(string buttonName)
    {
    }

    void playGexingParticles()
    {
        // A null or empty array makes this a no-op.
        if (gexingParticles == null || gexingParticles.Length <= 0)
        {
            return;
        }

        foreach (GameObject particle in gexingParticles)
        {
            particle.SetActive(true);
            particle.particleSystem.Stop();
            particle.particleSystem.Play();
        }
    }

    void stopGexingParticles()
    {
        if (gexingParticles == null || gexingParticles.Length <= 0)
        {
            return;
        }

        foreach (GameObject particle in gexingParticles)
        {
            particle.particleSystem.Stop();
            particle.SetActive(false);
        }
    }
}
