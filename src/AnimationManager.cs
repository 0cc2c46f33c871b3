/*
 * Plays the character's legacy Animation clips through a per-frame state delegate: Update calls
 * whatever method animationState holds. Each state method plays its clip, and a one-shot state
 * watches normalizedTime to hand control back to Run or to end playback. Roll and Roll2 keep
 * controller.isRoll true until their clip passes 0.8. Die and Die2 stop everything and notify the
 * controller, and Prepare restores camera and touch input before enabling skill buttons one second
 * later. Other code switches states by assigning a method to animationState, and reaches this
 * component through the static instance set in Start.
 */
using UnityEngine;
using System;

public class AnimationManager : ObjectBase {

	/// <summary>
	/// Each set pairs a clip with a playback speed; only Run, TurnLeft and TurnRight apply
	/// speedAnimation, and the other states here never change the clip's speed.
	/// </summary>
	public AnimationSet idle;
	public AnimationSet run;
	public AnimationSet turnLeft;
	public AnimationSet turnRight;
	public AnimationSet jump;
	public AnimationSet jump2;
	public AnimationSet fly;
	public AnimationSet roll;
	public AnimationSet roll2;
	public AnimationSet die;
	public AnimationSet die2;
	public AnimationSet attack;
	public AnimationSet chargeAttack;
	public AnimationSet win;
	public AnimationSet appear;
	public AnimationSet prepare;

	public AnimationSet diefly;
	
	/// <summary>
	/// Current state step, called once per frame by Update while playAnimation is true; null means
	/// no state runs.
	/// </summary>
	public AnimationHandle animationState;

	private playerControl controller;
	private float speed_Run;
	private float default_Speed_Run;

	/// <summary>
	/// Gate for Update; Die, Die2 and DieFly clear it, and SetPlayAnimationEnable sets it either
	/// way.
	/// </summary>
	private bool playAnimation;

	[Serializable]
	public class AnimationSet
	{
		public AnimationClip animation;
		public float speedAnimation = 1.0f;
	}
	
	public delegate void AnimationHandle();

	void Start () 
	{
		// instance is the static field at the end of the class, so other scripts see this
		// component there only after this Start has run.
		instance = this;
		controller = GetComponent<playerControl>();
		// Run divides by this value, so with 1 here the run clip plays at exactly
		// run.speedAnimation.
		default_Speed_Run = 1.0f;
		animationState = Idle;
		playAnimation = true;
	}
    public void SetPlayAnimationEnable(bool enable)
    {
        // While false, Update skips the state step, so checks such as Jump's switch back to Run
        // wait until playback is enabled again; animationState itself is kept.
        playAnimation = enable;
    }

	void Update () 
	{
		if (animationState != null && playAnimation)
			animationState();
	}

	public void Idle()
	{
		animation.Play(idle.animation.name);
	}

	public void Run()
	{
		animation.Play(run.animation.name);
		// Example: run.speedAnimation 1.2 gives 1.0 / 1.0 * 1.2 = 1.2.
		speed_Run = 1.0f / default_Speed_Run * run.speedAnimation;
		animation[run.animation.name].speed = speed_Run;
	}

	public void Jump()
	{
		// Called every frame; Play on a clip that is already playing does not rewind it, so
		// normalizedTime keeps growing until it passes 0.95 and the state returns to Run.
		animation.Play(jump.animation.name);
		if(animation[jump.animation.name].normalizedTime> 0.95f)
		{
            animationState = Run;
		}
	}

    public void Jump2()
    {
        animation.Play(jump2.animation.name);
        if (animation[jump2.animation.name].normalizedTime > 0.95f)
        {
            animationState = Run;
        }
    }

	
	public void Fly()
	{
		animation.Play(fly.animation.name);
	}
	
	public void Appear()
	{
		animation.Play(appear.animation.name);
	}
	
	public void TurnLeft()
	{
		animation.Play(turnLeft.animation.name);
		// Speed is applied again each frame, and a turn hands back to Run earlier than the jumps,
		// at 0.8 of the clip.
		animation[turnLeft.animation.name].speed = turnLeft.speedAnimation;
		if(animation[turnLeft.animation.name].normalizedTime> 0.8f)
		{
            animationState = Run;
		}
	}
	
	public void TurnRight()
	{
		animation.Play(turnRight.animation.name);
		animation[turnRight.animation.name].speed = turnRight.speedAnimation;
		if(animation[turnRight.animation.name].normalizedTime> 0.8f)
		{
            animationState = Run;
		}
	}
		
	public void Attack()
	{
		animation.Play(attack.animation.name);
		
		if(animation[attack.animation.name].normalizedTime > 0.95)
		{
            animationState = Run;
		}
	}
	
	public void ChargeAttack()
	{
		// Without a chargeAttack set this falls back to Attack, which returns to Run at the same
		// 0.95 point.
		if(chargeAttack != null)
		{
			animation.Play(chargeAttack.animation.name);
			
			if(animation[chargeAttack.animation.name].normalizedTime > 0.95)
			{
                animationState = Run;
			}
		}
		else
		{
			Attack();			
		}
	}

	public void Roll()
	{
		animation.Play(roll.animation.name);
		// Past 0.8 the roll ends: isRoll is cleared, move speed is reset through FightUIControll
		// and Run takes over; before that isRoll is set to true on every frame.
		if(animation[roll.animation.name].normalizedTime > 0.8f)
		{
			controller.isRoll = false;
			FightUIControll.m_instance.SetMoveSpeed();

            animationState = Run;
		}
		else
		{
			controller.isRoll = true;
		}
	}

    public void Roll2()
    {
        animation.Play(roll2.animation.name);
        if (animation[roll2.animation.name].normalizedTime > 0.8f)
        {
            controller.isRoll = false;
            FightUIControll.m_instance.SetMoveSpeed();

            animationState = Run;
        }
        else
        {
            controller.isRoll = true;
        }
    }

	public void Die()
	{
		animation.Play(die.animation.name);

		// Clearing animationState and playAnimation stops Update from calling Die again, so
		// SendPlayerDieMessage is sent once before the clips are stopped, unless other code sets a
		// state again.
		if (animation[die.animation.name].normalizedTime > 0.95f) 
		{
			animationState = null;
            playAnimation = false;
            controller.SendPlayerDieMessage();

			animation.Stop();
		}
	}

    public void Die2()
    {
        animation.Play(die2.animation.name);

        if (animation[die2.animation.name].normalizedTime > 0.95f)
        {
            animationState = null;
            playAnimation = false;
            controller.SendPlayerDieMessage();
            animation.Stop();
        }
    }

	public void DieFly()
	{
		animation.Play(diefly.animation.name);
		
		// Ends like Die but sends no death message to the controller.
		if (animation[diefly.animation.name].normalizedTime > 0.95f) 
		{
			animationState = null;
			playAnimation = false;
			
			animation.Stop();
		}
	}
	
	public void Win()
	{
		// Win, like Idle, Fly and Appear, has no exit condition; the state stays until other code
		// assigns animationState.
		animation.Play(win.animation.name);
	}

	public void Prepare()
	{
		animation.Play(prepare.animation.name);

		// Switching animationState to Run makes this branch fire once; touch input stays off in
		// teach mode.
		if (animation[prepare.animation.name].normalizedTime > 0.95f) 
		{
            CameraFollow.instance.isFly = false;
            CameraFollow.instance.SetCameraHeight();
			FightUIControll.m_instance.SetMoveSpeed();
            animationState = Run;
            if(!GameAttribute.gameAttribute.isTeachMode)
            {
				controller.SetTouchEnabled(true);                
            }
            // Invoke looks the method up by name, so renaming SetCastSkillEnable breaks this call
            // without a compile error.
            Invoke("SetCastSkillEnable", 1.0f);
    	}
	}

    private void SetCastSkillEnable()
    {
        // In teach mode this does nothing.
        if (!GameAttribute.gameAttribute.isTeachMode)
        {
			FightUIControll.m_instance.SetCastSkillEnable(true);
            FightUIControll.m_instance.CheckAndOpenAttack();
			FightUIControll.m_instance.CheckAndOpenRunXXMeters();
        }
    }

	public static AnimationManager instance;
}
