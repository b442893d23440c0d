/*
 * Serializable UnityEvent with one int argument, assignable in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class CameraRotateEvent : UnityEvent<int> { }
