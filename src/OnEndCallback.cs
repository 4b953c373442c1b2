/*
 * Declares a delegate type for callbacks that take no arguments and return nothing.
 */
using UnityEngine;

public delegate void OnEndCallback();
