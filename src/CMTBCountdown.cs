/*
 * Starts an animator countdown through the "counting" trigger and forwards string events from it
 * to any CountdownEvent subscriber.
 */
using UnityEngine;

public class CMTBCountdown : MonoBehaviour
{
	public CountdownEventCallback CountdownEvent;
	
	[SerializeField]
	private Animator _animator;

	public void StartCountdown()
	{
		_animator.SetTrigger("counting");
	}

	/// <summary>
	/// Does nothing when no handler is attached.
	/// </summary>
	public void CountdownEventFunction(string parameter)
	{
		if(CountdownEvent != null)
		{
			CountdownEvent(parameter);
		}
	}
}
