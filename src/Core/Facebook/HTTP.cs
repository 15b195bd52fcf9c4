using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Web requests of the Facebook glue: a WWW to yield on in a coroutine.
/// </summary>
public static class HTTP
{
	public static WWW GET(string url) {
		return new WWW(url);
	}

	public static WWW POST(string url, Dictionary<string, string> args) {
		WWWForm form = new WWWForm();
		if(args != null) {
			foreach(var arg in args) {
				form.AddField(arg.Key, arg.Value);
			}
		}
		return new WWW(url, form);
	}
}
