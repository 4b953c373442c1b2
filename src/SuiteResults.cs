/*
 * Pairs a suite type with its list of results for serialization.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class SuiteResults{
	public Type suite;
	public ArrayList results;
	public SuiteResults (Type t, ArrayList r)
	{
		suite = t;
		results = r;
	}
}
