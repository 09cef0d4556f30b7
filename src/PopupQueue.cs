/*
 * Shows popups one at a time from a static first-in, first-out queue. The popup on screen stays at
 * the head of the queue, and its owner must call FireEventPopupRemoved when it closes, which
 * dequeues it and shows the next. Example: adding A then B shows A at once, and B only after A's
 * removal event.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupQueue : MonoBehaviour
{
	public struct Popup
	{
		public MonoBehaviour scriptWithMethodToInvoke;
		public string methodName;
		public object args;
		
		public Popup(MonoBehaviour script, string displayMethod, object paramArgs = null)
		{
			scriptWithMethodToInvoke = script;
			methodName = displayMethod;
			args = paramArgs;
		}
	}
	
	public delegate void PopupEventHandler();
	public static event PopupEventHandler PopupRemoved;
	
	public static void FireEventPopupRemoved()
	{
		if(PopupRemoved != null)
		{
			PopupRemoved();
		}
	}
	
	public static Queue<Popup> popupQueue = new Queue<Popup>();
	
	private static bool _showingPopup = false;
	
	public static bool showingPopup
	{
		get
		{ 
			return _showingPopup; 
		}
	}
	
	public static void addToQueue(MonoBehaviour script, string displayMethod, object args = null)
	{
		// A count of 1 after enqueueing means nothing was showing, so this popup is displayed
		// right away.
		popupQueue.Enqueue(new Popup(script, displayMethod, args));
		
		// if we're adding this one to an empty queue, then call it right away
		if(popupQueue.Count == 1)
			displayNextPopup();
	}
	
	private static void displayNextPopup()
	{
		if(popupQueue.Count == 0)
			return;
		
		// Subscribes once per displayed popup; onPopupRemoved unsubscribes before advancing.
		PopupRemoved += onPopupRemoved;
		
		Popup p = popupQueue.Peek();
		// Invokes the popup's method by name on its script, passing its args.
		p.scriptWithMethodToInvoke.SendMessage(p.methodName, p.args);
		
		_showingPopup = true;
	}
	
	private static void onPopupRemoved()
	{
		PopupRemoved -= onPopupRemoved;
		
		// remove the recently finished popup
		if(popupQueue.Count > 0)
			popupQueue.Dequeue();
		
		// display the next popup in the queue (if any left, of course)
		_showingPopup = false;
		
		if(popupQueue.Count > 0)
			displayNextPopup();
	}
	
	public static void clearQueue()
	{
		popupQueue.Clear();
		PopupRemoved -= onPopupRemoved;
		_showingPopup = false;
	}
}
