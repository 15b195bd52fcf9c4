using UnityEngine;

/// <summary>
/// A Facebook user as the Graph API gives it (id, name), with the score and picture the game fetches for it.
/// Users sort by score, best first (the leaders of UnityFacebook).
/// </summary>
public class FBUserData : System.IComparable<FBUserData>
{
	public FBUserData(SimpleJSON.JSONNode json) {
		if(json != null) {
			Id = json["id"];
			Name = json["name"];
		}
	}

	public string Id { get; private set; }
	public string Name { get; private set; }
	public int Score { get; set; }
	public Texture2D Picture { get; set; }

	public int CompareTo(FBUserData other) {
		if(other == null) {
			return -1;
		}
		return other.Score.CompareTo(Score);
	}
}
