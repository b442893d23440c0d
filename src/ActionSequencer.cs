/*
 * Collects delegate steps, each with a pause length, and plays them in order from a coroutine,
 * then empties the queue and raises queueFinished. Start must run first, because it sets the
 * static instance and creates the list, which callers fill with QueueAction before calling
 * PlayQueuedActions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ActionSequencer : MonoBehaviour {
    public static ActionSequencer instance;
    public List<Step> actionQueue;

    public float defaultStepTime = 0.5f;

    public UnityEvent queueFinished;
    // Use this for initialization
    void Start () {
        instance = this;
        actionQueue = new List<Step>();

    }

    public void QueueAction(System.Func<bool> action, float stepTime = -1) {

        // Any negative stepTime, including the default -1, falls back to defaultStepTime, while
        // zero is kept and gives no pause.
        if (stepTime < 0) {
            stepTime = defaultStepTime;
        }

        Step step = new Step(action, stepTime);
        actionQueue.Add(step);
    }

    public void PlayQueuedActions() {

        StartCoroutine(_PlayQueuedActions());
    }

    IEnumerator _PlayQueuedActions() {

        for (int i = 0; i < actionQueue.Count; i++) {
            // The pause follows a step only when its delegate returns true, so a step returning
            // false runs straight into the next one.
            if (actionQueue[i].action()) {
                yield return new WaitForSeconds(actionQueue[i].duration);
            }
        }

        actionQueue = new List<Step>();
        queueFinished.Invoke();

    }


    public struct Step {
        public System.Func<bool> action;
        public float duration;

        public Step(System.Func<bool> _action, float _duration) {
            action = _action;
            duration = _duration;
        }
    }
}
