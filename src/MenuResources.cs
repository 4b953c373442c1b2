/*
 * Loads assets through Unity Resources by path, dropping the text from the last dot on, since
 * Resources.Load takes paths without extensions: "a/b.txt" loads "a/b".
 */
using System;
using UnityEngine;

public static  class MenuResources{
	private const bool CanAccessLocal=false;
	
	public static string LoadString(string path){
		int extensionIndex = path.LastIndexOf(".");
		string confirmedPath = extensionIndex>-1 ? path.Substring(0,extensionIndex) : path;
		
		return Resources.Load(confirmedPath).ToString();
	}
	
	public static Texture LoadTexture(string path){
				int extensionIndex = path.LastIndexOf(".");
				string confirmedPath = extensionIndex>-1 ? path.Substring(0,extensionIndex) : path;
				return (Texture)Resources.Load(confirmedPath);
	}

}
