/*
 * Logs the hashCode from each result table that the static PlayhavenManager events raise while
 * this component is enabled.
 */
using System.Collections;
using UnityEngine;

public class PlayhavenEventListener : MonoBehaviour
{
	void OnEnable()
	{
	    PlayhavenManager.requestDidSucceedEvent += requestDidSucceedEvent;
	    PlayhavenManager.requestDidFailEvent += requestDidFailEvent;
	    PlayhavenManager.contentDidFailEvent += contentDidFailEvent;
	}
	
	/// <summary>
	/// Unsubscribing matters because the events are static, and a destroyed component left
	/// subscribed would still be called.
	/// </summary>
	void OnDisable()
	{
	    PlayhavenManager.requestDidSucceedEvent -= requestDidSucceedEvent;
	    PlayhavenManager.requestDidFailEvent -= requestDidFailEvent;
	    PlayhavenManager.contentDidFailEvent -= contentDidFailEvent;
	}
	
	void requestDidSucceedEvent( Hashtable param )
	{
	    Debug.Log( "requestDidSucceedEvent: " + param["hashCode"] );
	}
	
	
	void requestDidFailEvent( Hashtable param )
	{
	    Debug.Log( "requestDidFailEvent: " + param["hashCode"] );
	}
	
	void contentDidFailEvent( Hashtable param )
	{
	    Debug.Log( "contentDidFailEvent: " + param["hashCode"] );
	}
}
