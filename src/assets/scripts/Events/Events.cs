/*
 * Type-keyed publish/subscribe hub, reached through a shared instance created on first use.
 * AddListener wraps each typed handler in an untyped one and records the pair so RemoveListener
 * can find the wrapper again. Wrappers are chained per event type, and Raise calls the chain
 * registered for the event's type.
 */
using System;
using System.Collections.Generic;

public class Events {
    public delegate void EventDelegate<T>(T e) where T : GameEvent;

    private delegate void EventDelegate(GameEvent e);

    private Dictionary<Type, EventDelegate> delegates = new Dictionary<Type, EventDelegate>();
    /// <summary>
    /// Maps each caller's typed delegate to its wrapper; delegate equality means a new delegate to
    /// the same method and target finds the same entry.
    /// </summary>
    private Dictionary<Delegate, EventDelegate> delegateLookup = new Dictionary<Delegate, EventDelegate>();

    private static Events _instanceInternal = null;
	public static Events Instance {
		get {
			if(_instanceInternal == null) {
				_instanceInternal = new Events();
			}
			
			return _instanceInternal;
		}
	}

    public void AddListener<T>(EventDelegate<T> del) where T : GameEvent {
        // Adding the same handler twice is ignored, so it runs once per Raise.
        if(delegateLookup.ContainsKey(del)) {
        	return;
        }
        
        EventDelegate intern = (e) => { del((T)(e)); };
        delegateLookup[del] = intern;

        EventDelegate tempDel;  
        if(delegates.TryGetValue(typeof(T), out tempDel)) {
            delegates[typeof(T)] = tempDel += intern;
        } else {
            delegates[typeof(T)] = intern;
        }
    }
    
    public void RemoveListener<T>(EventDelegate<T> del) where T : GameEvent {
        EventDelegate intern;
        if(delegateLookup.TryGetValue(del, out intern)) {
            EventDelegate tempDel;
            if(delegates.TryGetValue(typeof(T), out tempDel)) {              
                tempDel -= intern;
                // When the last wrapper is removed, the type's key is dropped rather than kept
                // with a null chain.
                if(tempDel == null) {
                    delegates.Remove(typeof(T));
                } else {
                    delegates[typeof(T)] = tempDel;
                }
            }
            
            delegateLookup.Remove(del);
        }
    }

    public void Raise(GameEvent e) {
        EventDelegate del;
        // Lookup uses the exact runtime type, so a listener registered on GameEvent does not
        // receive an AnswerEvent.
        if(delegates.TryGetValue(e.GetType(), out del)) {
            del(e);
        }
    }
}
