/*
 * Opens at most one on-screen keyboard at a time and reports its outcome through callbacks. A
 * successful OpenKeyboard stores the keyboard and callbacks and registers for updates; OnUpdate
 * then polls each frame until the keyboard is done or cancelled, runs the matching callback and
 * clears the keyboard so another can be opened.
 */
using System;
using UnityEngine;
using Lanvivia;
using Lanvivia.Execution;

namespace Lanvivia
{
	public class KeyboardManager : Manager
	{
		private	TouchScreenKeyboard 	keyboard;
		//completion handling
		private System.Action<string>	onComplete;
		private System.Action			onCancelled;

		/// <summary>
		/// The keyboard is created through a delegate so TouchScreenKeyboard.Open runs only when
		/// none is open; a refused request gets its own cancel callback at once and leaves the open
		/// keyboard's callbacks untouched.
		/// </summary>
		private bool			OpenKeyboard(Func<TouchScreenKeyboard> function, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			if (keyboard == null)
			{
				keyboard = function();
				onComplete = completionAction;
				onCancelled = cancelledAction;
				// OnUpdate reads keyboard without a null check, so it must be assigned before
				// registering.
				RegisterForUpdate(UpdateType.Update);
				return true;
			}
			else
			{
				if (cancelledAction != null)
				{
					cancelledAction();					
				}
			}
			return false;
		}

		/// <summary>
		/// Each public overload only forwards its arguments to the matching
		/// TouchScreenKeyboard.Open overload.
		/// </summary>
		public bool				OpenKeyboard(string text, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			return OpenKeyboard(() => TouchScreenKeyboard.Open(text), completionAction, cancelledAction);
		}

		public bool				OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType), completionAction, cancelledAction);
		}

		public bool				OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection), completionAction, cancelledAction);
		}

		public bool				OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline), completionAction, cancelledAction);
		}

		public bool				OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure), completionAction, cancelledAction);
		}

		public bool				OpenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, System.Action<string> completionAction, System.Action cancelledAction = null)
		{
			return OpenKeyboard(() => TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert), completionAction, cancelledAction);
		}

		/// <summary>
		/// Clearing keyboard is what lets the next OpenKeyboard succeed; the callbacks stay stored
		/// until the next successful open replaces them.
		/// </summary>
		private UpdateState		Finished()
		{
			keyboard = null;
			return UpdateState.Finished;
		}
		
		public override UpdateState	OnUpdate()
		{
			// A cancelled keyboard is done as well, so done completes only when not cancelled. Callbacks
			// run before keyboard is cleared, so opening a new keyboard from inside a callback is rejected.
			if (keyboard.done == true && keyboard.wasCanceled == false)
			{
				if (onComplete != null)
				{
					onComplete(keyboard.text);
				}
				return Finished();
			}
			else if (keyboard.wasCanceled == true)
			{
				if (onCancelled != null)
				{
					onCancelled();
				}
				return Finished();
			}

			// Still being edited, so it is polled again on the next update.
			return UpdateState.Updating;
		}
	}
}
