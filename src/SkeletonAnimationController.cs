/*
 * Plays Spine clips on track 0 from a string state machine. Each state name maps to a clip and a
 * loop flag, and any change of the reactive state to a known name plays that state's clip. Named
 * events move the state through a table keyed by event and then by from-state, where an empty
 * from-state matches any state. Clip completion raises the "Complete" event and enabling raises
 * "Entry". Awake must build both lookups before Start subscribes, and OnValidate logs editor
 * errors for clips the skeleton lacks and for trigger states that no animation entry declares.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Big;
using UniRx;
using Spine.Unity;
using Spine;
using UnityEngine;

[RequireComponent( typeof( SkeletonAnimation ))]
public class SkeletonAnimationController : MonoBehaviour 
{
	private SkeletonAnimation animation; 
	public StringReactiveProperty state;
	public static readonly string EVENT_COMPLETE = "Complete";
	
	public Animations[] animations;
	public AnimationTrigger[] triggers;

	private Dictionary<String,Animations> _animations;
	private Dictionary<String, Dictionary<String,String>> _triggers;

	public bool debug = false;

	private void Awake() 
	{
		animation = GetComponent<SkeletonAnimation>();
		// Throws if two entries share a state name.
		_animations = animations.ToDictionary(a=>a.state,a=>a);
		// Builds one inner map per distinct event name; two triggers with the same event and
		// from-state make the inner ToDictionary throw.
		_triggers = triggers.Select(t=>t.eventName).ToSet().ToDictionary(eventName => eventName, eventName => 
		{
			return triggers.Where(t=>t.eventName == eventName).ToDictionary(t=>t.fromState,t=>t.toState);
		});
	}

	private void Start() 
	{
		// Names with no entry are filtered out, so the state can hold a name that plays nothing.
		// OnEnable runs before Start, so an "Entry" transition is set before this subscription;
		// the reactive property's current value reaches the subscriber and is played here.
		state.Where( s=>_animations.ContainsKey(s) ).Select(s=>_animations[s]).Subscribe(a=>playClip(a)).AddTo(this);
		animation.state.Complete += (a,b,c) => { SetTrigger(EVENT_COMPLETE); };
	}

	private void playClip(Animations a)
	{
		if( debug )
		{
			Debuggable.debug( this, "Playing: "+a.state+", loop: "+a.loop+", clip: "+a.clip);
		}
		animation.state.SetAnimation(0,a.clip,a.loop);
	}

	//Use this when you want go to a next state based on current state and a named event
	public void SetTrigger( string name )
	{
		var target = this.target(name, state.Value);
		if( debug )
		{
			var toTarget = (target!=null)?(", target: "+target):", No target.";
			Debuggable.debug( this, "Triggered: "+name+", state: "+state.Value+toTarget);
		}
		// Force-notify replays the clip even when the target equals the current state, for example
		// a "Complete" trigger that leads from a state back to itself.
		if( target != null ) state.SetValueAndForceNotify(target);
	}

	//Get the target for a given event and state
	private String target( string evt, String state )
	{
		if( !_triggers.ContainsKey(evt) ) return null;
		var byFromState = _triggers[evt];
		// An exact from-state wins over the empty wildcard. With Complete mapping {"Idle"→"Walk",
		// ""→"Idle"}, state "Jump" goes to "Idle" and state "Idle" goes to "Walk"; an unknown
		// event returns null, and SetTrigger then leaves the state unchanged.
		return byFromState.ContainsKey(state)?byFromState[state]:( byFromState.ContainsKey(string.Empty)?byFromState[String.Empty]:null );
	}

	//Use this when you need to change state without using event trigger
	public void SetState( string name )
	{
		// A plain assignment does not notify when the value is unchanged, so setting the current
		// state again does not restart its clip.
		state.Value = name;
	}

	public void OnEnable()
	{
		SetTrigger("Entry");
	}

	public void OnValidate()
	{
		var skeletonAnimation = GetComponent<SkeletonAnimation>( );
		// Validation is skipped until a skeleton data asset is assigned.
		if ( skeletonAnimation.skeletonDataAsset == null ) return;
		var skeletonData = skeletonAnimation.skeletonDataAsset.GetSkeletonData( true );
		var animationClips = skeletonData.Animations.Select( a => a.name ).ToSet( );

		animations.Where( a => !animationClips.Contains( a.clip ) ).ToList().ForEach( missing =>
		{
			Debug.LogError( Debuggable.path( gameObject, "" ) + ": " + missing.state + " clip is not present in SkeletonAnimation: " + missing.clip );
		} );

		var states = animations.Select( a => a.state ).ToSet( );

		// An empty from-state is the wildcard, so it is not checked against the declared states.
		triggers.Where( t => t.fromState != "" ).Where( t => !states.Contains( t.fromState ) ).ToList().ForEach( missing =>
		{
			Debug.LogError( Debuggable.path( gameObject, "" ) + ": Invalid fromState in trigger: " + missing.fromState );
		} );

		triggers.Where( t => !states.Contains( t.toState ) ).ToList().ForEach( missing =>
		{
			Debug.LogError( Debuggable.path( gameObject, "" ) + ": Invalid toState in trigger: " + missing.toState );
		} );
	}
}

[Serializable]
public class Animations
{
	public string state;
	public string clip;
	public bool loop;
}

[Serializable]
public class AnimationTrigger
{
	public string fromState;
	public string toState;
	public string eventName;
}
