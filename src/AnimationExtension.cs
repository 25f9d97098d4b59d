/*
 * Scales a clip's speed so it plays in newDuration seconds.
 */
using UnityEngine;

public static class AnimationExtension
{
	public static void SetLength(this Animation animation, string anim, float newDuration) 
	{
		animation[anim].speed = animation.GetClip(anim).length / newDuration;
	}
}
