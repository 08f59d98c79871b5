/*
 * Plays labelled animations from a Swfex movie clip on a character. Start or Initalise caches the
 * parent Actor and the SwfexPlayer, then builds a list of AnimationData from the clip's labels.
 * PlayAnimation checks that a label exists and, on a server, sends NetworkPlayAnimation to all
 * peers by RPC; that method stores the request in nextAnimation. The AnimationUpdate coroutine
 * moves the request into currentAnimation and plays an optional "Enter" label, then the label
 * itself, then an optional "Exit" label, checking once per frame. When nothing is queued it falls
 * back to defaultAnimation unless pauseEnd was set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimationController : MonoBehaviour 
{	
	public string defaultAnimation = "Idle";
	public SwfexPlayer movieClip;
	
	/// <summary>
	/// Last stage that finished, set by OnAnimationStateEnd and read by CheckHasEnded.
	/// </summary>
	AnimationData previousAnimation;
	AnimationData currentAnimation;
	/// <summary>
	/// One-slot queue: a new request replaces one that AnimationUpdate has not yet taken.
	/// </summary>
	AnimationData nextAnimation;
	/// <summary>
	/// Entries follow the order of movieClip.labelList, so list indices match the results of
	/// GetAnimationIndexFromList.
	/// </summary>
	List<AnimationData> animationDataList = new List<AnimationData>();

	Actor actor;
	/// <summary>
	/// Index into animationDataList used only by the keypad debug controls.
	/// </summary>
	int testAnimID = 0;
	public bool _initialised = false;
	/// <summary>
	/// When true, PlayAnimation and PlayAnimationLocal refuse requests, but NetworkPlayAnimation
	/// still accepts RPCs.
	/// </summary>
	public bool lockanimation=false;
	/// <summary>
	/// Set by SetColor so that a running SetFlickerColor stops clearing the colour it set.
	/// </summary>
	bool interruptFlicker = false;
    
	void Start()
	{
		// Initalise may already have run; the guard stops the labels being collected twice, which
		// would duplicate list entries. The coroutine below starts either way.
		if(!_initialised)
		{
			if(transform.parent && transform.parent.GetComponent<Actor>())
			{
				actor = transform.parent.GetComponent<Actor>();
			}
			
			movieClip = GetComponent<SwfexPlayer>();
			CollectAnimationData();
			_initialised = true;
			Debug.Log(movieClip.swfexName + " ----------- onstart. collected animation data.");
		}
		
		StartCoroutine("AnimationUpdate");
	}
	
	public void CollectAnimationData(){

		if(movieClip && movieClip.labelList != null)
		{
	   		for(int i=0; i < movieClip.labelList.Count; i++)
	   		{				
				if(movieClip && movieClip.labelList[i] != null)
				{
					AnimationData data = new AnimationData();
					data.looping 	= movieClip.labelList[i].isLoop;
					data.label 		= movieClip.labelList[i].label;
					// Frame range is inclusive: frameStart 10 and frameEnd 19 give 10 frames.
					data.totalFrame 	= movieClip.labelList[i].frameEnd - movieClip.labelList[i].frameStart + 1;
                	data.lastFrame 		= movieClip.labelList[i].frameEnd;
                	animationDataList.Add(data);
				}
			}	
		}
	}
    
    public void AddOnFrameEnterListener( SwfexPlayer.OnFrameEnterDelegate listener ){
        movieClip.AddOnFrameEnterListener( listener );
    }
    public void RemoveOnFrameEnterListener( SwfexPlayer.OnFrameEnterDelegate listener ) {
        if(movieClip != null) movieClip.RemoveOnFrameEnterListener( listener );
    }
    public void AddOnLabelEndListener( SwfexPlayer.OnLabelEndDelegate listener ){
        movieClip.AddOnLabelEndListener( listener );
    }
    public void RemoveOnLabelEndListener( SwfexPlayer.OnLabelEndDelegate listener ) {
        if(movieClip != null) movieClip.RemoveOnLabelEndListener( listener );
    }

	/// <summary>
	/// Lets other code build the label list before Start runs; it does not start AnimationUpdate.
	/// </summary>
	public void Initalise()
	{
		if(_initialised)
			return;
			
		actor = transform.parent.GetComponent<Actor>();
		movieClip = GetComponent<SwfexPlayer>();
		CollectAnimationData();
		_initialised = true;
	}
	
	void Update()
	{
		DebugFunction();
	}
	
	/// <summary>
	/// Keypad1 and Keypad3 step backward and forward through the list with wraparound, and Keypad2
	/// replays the current entry. With 5 entries and testAnimID 0, Keypad1 moves to index 4.
	/// </summary>
	private void DebugFunction()
	{
		if(Input.GetKeyDown(KeyCode.Keypad1))
		{
			testAnimID --;
			if(testAnimID < 0)
			{
				testAnimID = animationDataList.Count - 1;
			}
			PlayAnimation(animationDataList[testAnimID].label,false,true,true);
			print("test play: " + animationDataList[testAnimID].label);
		}
		else if(Input.GetKeyDown(KeyCode.Keypad2))
		{
			PlayAnimation(animationDataList[testAnimID].label,false,true,true);
			print("test play: " + animationDataList[testAnimID].label);
		}
		else if(Input.GetKeyDown(KeyCode.Keypad3))
		{
			testAnimID ++;
			if(testAnimID >= animationDataList.Count)
			{
				testAnimID = 0;
			}
			
			PlayAnimation(animationDataList[testAnimID].label,false,true,true);
			print("test play: " + animationDataList[testAnimID].label);
		}
	}
	/**
	 * Retrieve the anim data list size
	 */
	public int GetListSize() {
		return animationDataList.Count;
	}
    /**
     * Retrieve the Motion Asset Data object based on its label.
     */
    public AnimationData GetAnimationData( string label )
    {
		// Linear search that returns the first entry with a matching label; id counts the entries
		// skipped before it.
		bool hasLabel = false;
		int id = 0;
			
		for(int i = 0; i < animationDataList.Count; i++)
		{
			AnimationData value = animationDataList[i];
			if(value.label == label)
			{
				hasLabel = true;
				break;
			}
			id++;
		}
		
		if(hasLabel == false)
		{
			return null;
		}
		
		return animationDataList[id];
    }
	
	private void PlayDefaultAnimation()
	{
		print(movieClip.swfexName + " Play default animation");
		// Calls the RPC method directly, so neither the client check nor lockanimation applies.
		NetworkPlayAnimation(defaultAnimation, true, true);
	}
	
	/**
	 * Ask for animation to play.
	 */
	public bool PlayAnimation(string label, bool toLoop = false, bool forcePlay = false, bool pauseEnd=false, bool flipActor = false, float bounceForce = 0, float bounceAngle = 0)
	{
		// Clients only play what the server sends them through the NetworkPlayAnimation RPC.
		if (Network.isClient) {
			// Client cannot play animation by itself.
			return false;
		}

        if(lockanimation) {
			Debug.Log("Animation will not play:" + label);
            return false; //this check is for making sure spikes during death animation don't play anim
        }

		// A label counts as playable if the base, Enter or Exit form exists. For example, "Jump"
		// passes with only "JumpEnter" in the list.
		AnimationData data = GetAnimationData(label);
		AnimationData dataEnter = GetAnimationData(label+"Enter");
		AnimationData dataExit = GetAnimationData(label+"Exit");
		
		if(data == null && dataEnter == null && dataExit == null)
		{
			// No label found.
			if(movieClip)
			{
				Debug.Log(transform.root.name+ " PlayAnimation do not have label:" + label);
			}
			return false;
		}

        // On the server, non-boss actors broadcast to RPCMode.All, which also runs the call on the
        // server itself. Bosses and games without a network run it only on this machine.
        if((actor == null || actor.interactableType != InteractableObject.InteractableTypeEnum.Boss) && Network.isServer)
        {
            GetComponent<NetworkView>().RPC("NetworkPlayAnimation", RPCMode.All, label, toLoop, forcePlay, pauseEnd, flipActor, bounceForce, bounceAngle);
        }
        else
            NetworkPlayAnimation(label, toLoop, forcePlay,pauseEnd,flipActor, bounceForce, bounceAngle);

		return true;
    }

    /// <summary>
    /// Same label checks as PlayAnimation, without the client check or the RPC, so only this
    /// machine plays it.
    /// </summary>
    public bool PlayAnimationLocal(string label, bool toLoop = false, bool forcePlay = false, bool pauseEnd = false, bool flipActor = false, float bounceForce = 0, float bounceAngle = 0)
    {
        if (lockanimation)
        {
            return false; 
        }

        AnimationData data = GetAnimationData(label);
        AnimationData dataEnter = GetAnimationData(label + "Enter");
        AnimationData dataExit = GetAnimationData(label + "Exit");

        if (data == null && dataEnter == null && dataExit == null)
        {
            // No label found.
            Debug.LogWarning(movieClip.swfexName + " PlayAnimation do not have label: " + label);
            return false;
        }



        NetworkPlayAnimation(label, toLoop, forcePlay, pauseEnd, flipActor, bounceForce, bounceAngle);

        return true;
    }

    [RPC]
    void NetworkPlayAnimation(string label, bool toLoop = false, bool forcePlay = false, bool pauseEnd = false, bool flipActor = false, float bounceForce = 0, float bounceAngle = 0)
    {
        // Ask to play animation.
        AnimationData data = GetAnimationData(label);
        // The returned entry is the one stored in the list, so the assignments below change it for
        // later plays of that label too. A label that exists only as Enter or Exit gets a fresh
        // object.
        if (data == null)
        {
            data = new AnimationData();
            data.label = label;
        }

        data.looping = toLoop;
        data.pauseEnd = pauseEnd;
        data.interrupt = forcePlay;
        data.flipActor = flipActor;
        data.bounceForce = bounceForce;
        data.bounceAngle = bounceAngle;
        nextAnimation = data;

        // When idle, the request is promoted at once. Otherwise AnimationUpdate takes it after the
        // current sequence finishes or is interrupted.
        if (currentAnimation == null)
        {
            PlayNextAnimation();
        }
    }
	
	/*
	 * If currentAnimation == null
	 * consider animation ended
	 * check if unfinished nextAnimation, if none, default animation shuold play
	 */
	private void PlayNextAnimation()
	{
		currentAnimation = nextAnimation;
		nextAnimation = null;
	}
	
	IEnumerator AnimationUpdate()
	{
		while(true)
		{
			if(currentAnimation != null)
			{
				// If requires to flip this actor.
				if(actor)
				{
					if(currentAnimation.flipActor)
					{
						// Toggles the flip and waits until the actor reports the new state.
						// flipActor is cleared first so the flip is not repeated.
						bool flip = !actor.IsFlipped();
						actor.SetFlip(flip);
						currentAnimation.flipActor = false;
						while(actor.IsFlipped() != flip)
						{
							yield return new WaitForEndOfFrame();
						}
					}
					if(currentAnimation.bounceForce != 0)
					{
						// The angle is mirrored when the actor is flipped: 30 becomes -30.
						int dir = actor.IsFlipped() ? -1 : 1;
						actor.Bounce(currentAnimation.bounceAngle*dir, currentAnimation.bounceForce);
						currentAnimation.bounceForce = 0;
					}
				}
				
				AnimationData animEnter = GetAnimationData(currentAnimation.label+"Enter");
				AnimationData animExecute = GetAnimationData(currentAnimation.label);
				AnimationData animExit = GetAnimationData(currentAnimation.label+"Exit");
				
				bool playing = true;
				bool interrupt = false;
				// Animation from A to B
				if(animEnter != null)
				{
					PlayMovie(animEnter.label, false);
					interrupt = nextAnimation == null ? false : nextAnimation.interrupt;
					// Wait for this animation to end.
					playing = true;
					while(playing == true)
					{
						yield return new WaitForEndOfFrame();
						interrupt = nextAnimation == null ? false : nextAnimation.interrupt;
						// The Enter stage ends at its lastFrame, or early if a queued request has
						// interrupt set.
						playing = movieClip.currentFrame < animEnter.lastFrame && !interrupt;
					}
					OnAnimationStateEnd(animEnter);
				}

				if(animExecute != null)
				{
					// An interrupting request that arrived during Enter skips the main stage
					// completely.
					interrupt = nextAnimation == null ? false : nextAnimation.interrupt;
					if(interrupt == false)
					{
						PlayMovie(animExecute.label, animExecute.looping, animExecute.pauseEnd);
						// Wait for this animation to end.
						playing = true;
						while(playing == true)
                        {
                            // While Time.timeScale is 0, the clip is stopped until PauseRoutine
                            // returns, unless overridepause is set.
                            if (Time.timeScale == 0 && !movieClip.overridepause)
                            {
                                movieClip.stopAll();
                                yield return StartCoroutine(GlobalFunction.PauseRoutine());
                                movieClip.play();
                            }
							yield return new WaitForEndOfFrame();
							interrupt = nextAnimation == null ? false : nextAnimation.interrupt;
							// With nothing queued, a looping label keeps playing and a non-looping
							// one plays to lastFrame. Once something is queued, a looping label
							// stops at once, and a non-looping one plays to lastFrame unless the
							// queued request has interrupt set.
							playing = nextAnimation == null ? animExecute.looping ? true : movieClip.currentFrame < animExecute.lastFrame : animExecute.looping ? false : movieClip.currentFrame < animExecute.lastFrame && !interrupt;
						}
						OnAnimationStateEnd(animExecute);
					}
				}
				
				// The Exit stage is not gated by interrupt; if one is pending, its loop ends after
				// one frame.
				if(animExit != null)
				{
					PlayMovie(animExit.label, false);
					interrupt = nextAnimation == null ? false : nextAnimation.interrupt;
					// Wait for this animation to end.
					playing = true;
					while(playing == true)
					{
						yield return new WaitForEndOfFrame();
						interrupt = nextAnimation == null ? false : nextAnimation.interrupt;
						playing = movieClip.currentFrame < animExit.lastFrame && !interrupt;
					}
					OnAnimationStateEnd(animExit);
				}
				
				// A queued request becomes current; otherwise the default label plays unless
				// pauseEnd was set. Clients set currentAnimation directly because PlayAnimation
				// refuses on clients.
				if(nextAnimation != null)
				{
					PlayNextAnimation();
				}
				else
				{
					bool pauseEnd = currentAnimation.pauseEnd;
					currentAnimation = null;
					if(!pauseEnd)
					{
						if(!Network.isClient) 
							PlayAnimation(defaultAnimation, true, true);
						else
							currentAnimation = GetAnimationData(defaultAnimation);
					}
				}
			}
			else
			{
				yield return new WaitForEndOfFrame();
				continue;
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Looping labels use gotoAndPlay; others use gotoAndStop, which passes pauseEnd on.
	/// </summary>
	private void PlayMovie(string label, bool loop, bool pauseEnd=false)
	{
		if(loop)
		{
			movieClip.gotoAndPlay(label);
		}
		else
		{
			movieClip.gotoAndStop(label, pauseEnd);
		}	
	}
	
    public int GetCurrentFrame() {
        return movieClip.getCurrentAnimationFrame();
    }

	public string GetCurrentLabel()
	{
		return movieClip.currentLabel;
	}
	
	public int GetCurrentAnimationFrame()
	{
		return movieClip.getCurrentAnimationFrame();
	}
	
	public string GetNextLabel()
	{
		if(nextAnimation == null)
		{
			return null;
		}
		return nextAnimation.label;
	}
	
	/// <summary>
	/// Runs after each stage, so after "Jump" with an Exit the value is "JumpExit", not "Jump".
	/// </summary>
	public void OnAnimationStateEnd(AnimationData data)
	{
		previousAnimation = data;
	}
	
	public bool CheckIsPlaying(string label)
	{
		if(currentAnimation == null)
		{
			Debug.Log ("ANIMATION DOES NOT EXIST"+ label);
			return false;
		}
		// Compares against the requested base label, not the stage currently showing.
		return label == currentAnimation.label ? true : false;
	}
	
	public bool CheckHasEnded(string label)
	{
		if(previousAnimation == null)
		{
			return false;
		}
		return label == previousAnimation.label ? true : false;
	}
	
	/**
	 * Get the Animation Component colour.
	 */
	public Color GetColor()
	{
		return movieClip.colorTransform;
	}
	
	/**
	 * Sets the Animation Component colour (R,G,B & A).
     * All values are normalised from (0,0,0) to (1,1,1).
	 */
	public void SetColor(Color color)
	{
		// Writes colorAdditive, while GetColor and the fade helpers use colorTransform.
		interruptFlicker = true;
		movieClip.colorAdditive = color;
	}
    
	/**
	 * Sets the Animation Component colour (R,G,B & A).
     * All values are normalised from (0,0,0) to (1,1,1).
	 */
    [RPC]
    public void NetworkSetColor(float r, float g, float b ,float a)
    {
        SetColor(new Color(r, g, b, a));
    }
    
	/**
	 * Sets the Animation Component colour (R,G,B & A) over a period of time.
     * All values are normalised from (0,0,0) to (1,1,1).
	 */
	public IEnumerator SetFadeColor(Color color, float duration)
	{
        float time = 0f;
        Color original = movieClip.colorTransform;
  		// t rises from 0 toward 1 over duration, and the final assignment lands exactly on the
  		// target. A duration of 0 gives t = 1 on the first pass.
  		while(time <= duration)
		{
			yield return StartCoroutine(GlobalFunction.PauseRoutine());
			float t = (duration == 0f) ? 1 : (time/duration);
			movieClip.colorTransform = Color.Lerp(original, color, t);
			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
		}
         movieClip.colorTransform = color;
	}
    
	/**
	 * Sets the Animation Component colour (R,G,B & A) over a period of time.
     * All values are normalised from (0,0,0) to (1,1,1).
	 */
    [RPC]
    public void NetworkSetFadeColor(float r, float g, float b, float a, float duration)
    {
        StartCoroutine(SetFadeColor(new Color(r, g, b, a), duration));
    }
	
	/**
	 * Sets the Animation Component colour (R,G,B & A) to flicker over a period of time.
	 */
	 
	public IEnumerator SetFlickerColor(Color color, float duration, int flickCount)
	{
        // Each cycle shows the colour for duration/2, then clears it for duration/2. duration 0.2
        // with flickCount 3 lasts about 0.6 seconds plus any pause time.
        interruptFlicker = false;
 		while(flickCount > 0)
		{
			flickCount --;
			yield return StartCoroutine(GlobalFunction.PauseRoutine());				
			movieClip.colorAdditive = color; 
			yield return new WaitForSeconds(duration/2);
			yield return StartCoroutine(GlobalFunction.PauseRoutine());	
			if(!interruptFlicker)
				movieClip.colorAdditive = Color.clear; 
			yield return new WaitForSeconds(duration/2);			
		}
		if(!interruptFlicker)
			movieClip.colorAdditive = Color.clear;
	}
    
    [RPC]
    public void NetworkSetFlickerColor(float r, float g, float b, float a, float duration, int flickCount)
    {
        StartCoroutine(SetFlickerColor(new Color(r, g, b, a), duration, flickCount));
    }
	
	public int GetAnimationIndexFromList(string label)
	{
		// id is incremented before the comparison, so it always equals i when returned.
		int id = -1;

		for(int i = 0; i < animationDataList.Count; i++)
		{
			AnimationData value = animationDataList[i];
			id++;
			if(value.label == label)
			{
				return id;
			}
		}
		
		return -1;
	}
	
	public string GetAnimationLabelFromList(int index)
	{
		// The -1 from GetAnimationIndexFromList maps to an empty string; other indices go straight
		// to the list.
		if(index > -1){
			return animationDataList[index].label;
		}else{
			return string.Empty;	
		}
	}
	
	public bool IsAtEndofFrame(string label)
	{
		int index = GetAnimationIndexFromList(label);
		
		int currentFrame = movieClip.currentFrame;
		int maxFrame = GetAnimationData(label).lastFrame;
		
		// True only on the last frame of a non-looping label.
		if(currentFrame == maxFrame && animationDataList[index].looping == false)
			return true;
		else
			return false;
	}
	
	public void SetCurrentFrame(int frameIndex) {
		movieClip.gotoAndStop(frameIndex);
	}
	
	public void SetCurrentFrame(string frameLabel) {
		movieClip.gotoAndStop(frameLabel, false);
	}
	
	public float FrameLength(string labelname){
		int totalFrame = GetAnimationData(labelname).totalFrame;
		// Assumes 30 frames per second: 45 frames give 1.5 seconds.
		return ((float)totalFrame/30);	
	}
}
