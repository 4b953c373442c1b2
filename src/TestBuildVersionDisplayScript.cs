/*
 * Reads the first line of date.txt once at Start and shows it in a top-left label on every GUI
 * pass.
 */
using UnityEngine;
using System.IO;
using System;

public class TestBuildVersionDisplayScript : MonoBehaviour
{
	private string dateString;
	// Use this for initialization
	void Start ()
	{	
		try
		{
			TextReader tr = new StreamReader("date.txt");
			dateString = tr.ReadLine();
			tr.Close();
		}
		catch(Exception e)
		{
			Debug.Log("no date file" + e);	
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnGUI()
	{

		// dateString stays null when the file could not be read, so no label is drawn.
		if(dateString != null)
		{
			Rect rect = new Rect(0,0,500,50);
			GUI.Label(rect, "build date: " + dateString);
		}
	}
}
