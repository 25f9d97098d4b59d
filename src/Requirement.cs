/*
 * Serializable unlock rule: a minimum level, tags that must be present and tags that must be
 * absent.
 */
using System;
using UnityEngine;

[Serializable]
public class Requirement
{
	public int _minimumLevel;

	public string[] _requiredTags;
	public string[] _excludedTags;

	/// <summary>
	/// Each failure is its own bit, so results combine with |, e.g. 1 | 4 = 5 for level plus
	/// excluded tags.
	/// </summary>
	[Serializable]
	public enum CheckResult
	{
		Success = 0,
		FailedMinimumLevel = (1 << 0),
		FailedRequiredTags = (1 << 1),
		FailedExcludedTags = (1 << 2),
	}

	public string[] ExcludedTags
	{
		get
		{
			return _excludedTags;
		}
	}

	public int MinimumLevel
	{
		get
		{
			return _minimumLevel;
		}
	}

	public string[] RequiredTags
	{
		get
		{
			return _requiredTags;
		}
	}

}
