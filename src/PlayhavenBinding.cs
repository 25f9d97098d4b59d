/*
 * Static wrappers over native functions that are linked into the iOS player. Each wrapper forwards
 * only when running on an iPhone player and does nothing elsewhere, so callers need no platform
 * checks of their own. The int hashCode given with a request is passed through to the native side
 * unchanged.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class PlayhavenBinding
{
    /// <summary>
    /// The __Internal library name resolves to symbols linked statically into the app, which exist
    /// only in iOS builds.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void _playhavenInit(string token, string secret);


    [DllImport("__Internal")]
    private static extern void _playhavenOpenRequest(int hashCode);

    [DllImport("__Internal")]
    private static extern void _playhavenContentRequest(int hashCode, string placement);
	
	[DllImport("__Internal")]
	private static extern void _playhavenMetatadataRequest(int hashCode, string placement);
	
	[DllImport("__Internal")]
	private static extern void _playhavenRotateToOrientation(int orientation);
	
	
	public static void init(string token, string secret)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_playhavenInit(token, secret);
		}
	}
	
	public static void openRequest(int hashCode)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    _playhavenOpenRequest(hashCode);
		}
	}

	public static void contentRequest(int hashCode)
	{
		// Overloads without a placement argument use "more_games".
		contentRequest(hashCode, "more_games");
	}

	public static void contentRequest(int hashCode, string placement)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    _playhavenContentRequest(hashCode, placement);
		}
	}

	public static void metatadataRequest(int hashCode)
	{
		metatadataRequest(hashCode, "more_games");
	}
	
	public static void metatadataRequest(int hashCode, string placement)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
		    _playhavenMetatadataRequest(hashCode, placement);
		}
	}

	/// <summary>
	/// The orientation value reaches native code unchanged.
	/// </summary>
	public static void rotateToOrientation(int orientation)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_playhavenRotateToOrientation(orientation);
		}
	}
}
