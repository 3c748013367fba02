/*
 * Holds a description string together with a callback that takes one string argument.
 */
using UnityEngine;
using TorlaNex.AppUtilities;

public class Command
{
	public string Description;
	public System.Action<string> _Action;

	public Command ()
	{}
	
	public Command (string description, System.Action<string> action)
	{
		Description = description;
		_Action = action;
	}
}
