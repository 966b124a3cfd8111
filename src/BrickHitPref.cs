/*
 * Raises Destroyed when the object is destroyed, then drops all subscribers.
 */
using System;
using UnityEngine;

public class BrickHitPref : MonoBehaviour {

	public event EventHandler Destroyed;

	void OnDestroy() {
		OnDestroyed(EventArgs.Empty);
		// Clearing after raising releases the subscribers' delegates.
		Destroyed = null;
	}

	//call it whenever the object gets destroyed
	public virtual void OnDestroyed(EventArgs e) {
		EventHandler handler = Destroyed;
		if (handler != null) {
			handler(this, e);
		}
	}

	public bool isSoundOff = false;
}
