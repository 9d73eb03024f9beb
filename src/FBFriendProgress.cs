/*
 * Places markers on the level map showing how far other players have got. Once saved-game info
 * loads from the server, it posts the other users' Facebook ids and reads back one "id:level" line
 * per friend. For each friend with a known score entry, it spawns a marker from the template and
 * loads their profile picture into it. It waits for LevelMap to finish initialising, then fans out
 * markers that share a map point and adds an expand button for each shared point. The friendInfo
 * list holds the state that positioning, image loading and the lookups all read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class FriendInfo
{
	public FBScore fbScore;
	public int levelComplete;
	public Transform transform; //the spite and list
	public int levelMapPointIndex;
}

public class FBFriendProgress : Singlet<FBFriendProgress>
{
	public Transform friendGameObjectTemplate;
	/// <summary>
	/// Invoked with true after markers are placed, and with false when there are no other users or
	/// the response has no lines.
	/// </summary>
	public System.Action<bool> OnGetFriendProgressComplete;
	public Vector3 placementOffset = new Vector3(0, 0.425f, 0);
	
	//if there are more than 1 person on this point, will offset to the right
	public Vector3 offset = new Vector3(0.1f, 0, 0.1f);
	public List<FriendInfo> friendInfo = new List<FriendInfo>();

	private readonly string url = "https://game-server.example/sc/getFBProgress.php";

	void OnEnable()
	{
		// Both events lead to the same handler, and the handler is only attached when the feature
		// is on and a template is assigned.
		if(GameParameters.Instance.showFriendProgress && friendGameObjectTemplate != null)
		{
			Singlet<SavedGameManager>.Instance.OnGetInfoComplete += OnScoreLoaded;
			Singlet<SavedGameManager>.Instance.OnSaveComplete += OnScoreLoaded;
		}
	}

	void OnDisable()
	{
		if(Singlet<SavedGameManager>.IsReady())
		{
			Singlet<SavedGameManager>.Instance.OnGetInfoComplete -= OnScoreLoaded;
			Singlet<SavedGameManager>.Instance.OnSaveComplete -= OnScoreLoaded;
		}
	}
	
	private void OnScoreLoaded(bool isSucceeded)
	{
		// Both handlers are removed on the first success with server data, so the fetch runs once;
		// failed loads or saves leave them attached so the next one can try again.
		if(isSucceeded && Singlet<SavedGameManager>.Instance.dataExistsOnServer)
		{
			Singlet<SavedGameManager>.Instance.OnGetInfoComplete -= OnScoreLoaded;
			Singlet<SavedGameManager>.Instance.OnSaveComplete -= OnScoreLoaded;
			StartCoroutine(GetFriendInfo());
		}
	}

	private IEnumerator GetFriendInfo(System.Action callback = null)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		int c = 0;
		// Builds a comma-separated list of user ids from every score entry except our own; c
		// decides whether a separator comes first, so ids A and B give "A,B".
		foreach(KeyValuePair<string, FBScore> kvp in SA_Singleton<SPFacebook>.instance.appScores)
		{
			if(kvp.Key == SA_Singleton<SPFacebook>.instance.UserId)
				continue; //not add ourself
			if(c > 0)
				sb.Append(",");
			sb.Append(kvp.Value.UserId);
			c++;
		}

		if(sb.Length == 0) //no friends!
		{
			if(OnGetFriendProgressComplete != null)
				OnGetFriendProgressComplete(false);
			yield break;
		}
		if(Debug.isDebugBuild)
			Debug.Log(sb.ToString());

		WWWForm form = new WWWForm();
		form.AddField("SubmitFromGame", "StarChasers");
		form.AddField("FacebookID", sb.ToString());
		WWW www = new WWW(url, form);
		yield return www;
		string[] lines = null;
		if(string.IsNullOrEmpty(www.error))
		{
			if(string.IsNullOrEmpty(www.text))
			{
				if(Debug.isDebugBuild)
					Debug.Log("FriendProgress - www.text is empty.");
			}
			else
			{
				if(Debug.isDebugBuild)
					Debug.Log("FriendProgress results: " + www.text);
				// Trim drops a trailing newline so the split produces no empty last entry; a
				// request error or empty body leaves lines null.
				lines = www.text.Trim().Split('\n');
			}
		}
		www.Dispose();

		if(lines != null && lines.Length > 0)
		{
			// GetLevelMapPointIndex and levelMapPoints are only used after the map reports
			// initComplete.
			while(!Singlet<LevelMap>.Instance.initComplete)
				yield return null;
			for(int i = 0; i < lines.Length; i++)
			{
				string[] pair = lines[i].Split(':');
				// Lines without a colon, and ids missing from appScores, are skipped; int.Parse
				// throws on a non-numeric level and ends the coroutine.
				if(pair.Length > 1)
				{
					FriendInfo fi = new FriendInfo();
					FBScore score;
					SA_Singleton<SPFacebook>.instance.appScores.TryGetValue(pair[0], out score);
					fi.fbScore = score;
					if(fi.fbScore != null)
					{
						fi.levelComplete = int.Parse(pair[1]);
						fi.transform = (Transform)Instantiate(friendGameObjectTemplate);
						fi.transform.SetParent(transform, false);
						fi.transform.gameObject.layer = 5; //NGUI layer
						fi.fbScore.OnProfileImageLoaded += HandleOnProfileImageLoaded;
						fi.fbScore.LoadProfileImage(FacebookProfileImageSize.square);
						// A friend who completed level 3 is placed at the point for level 4; any
						// negative index becomes point 0.
						fi.levelMapPointIndex = Singlet<LevelMap>.Instance.GetLevelMapPointIndex(fi.levelComplete + 1);
						if(fi.levelMapPointIndex < 0)
							fi.levelMapPointIndex = 0;
						friendInfo.Add(fi);
					}
				}
			}
			// Positions are set before the markers are activated.
			PositionBubbles();
			ShowBubbles();
			if(OnGetFriendProgressComplete != null)
				OnGetFriendProgressComplete(true);
		}
		else
		{
			if(OnGetFriendProgressComplete != null)
				OnGetFriendProgressComplete(false);
		}
	}

	private void HandleOnProfileImageLoaded (FBScore obj)
	{
		// The handler removes itself, then fills the first marker whose user id matches, using a
		// 50x50 region with a centred pivot.
		obj.OnProfileImageLoaded -= HandleOnProfileImageLoaded;
		Rect r = new Rect(0, 0, 50, 50);
		Vector2 pivot = new Vector2(0.5f, 0.5f);
		for(int i = 0; i < friendInfo.Count; i++)
		{
			if(friendInfo[i].fbScore.UserId == obj.UserId)
			{
				if(Debug.isDebugBuild)
					Debug.Log("Display facebook photo userID: " + friendInfo[i].fbScore.UserId + " obj userID: " + obj.UserId);
				friendInfo[i].transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = Sprite.Create(obj.GetProfileImage(FacebookProfileImageSize.square), r, pivot);
				break;
			}
		}
	}

	private void PositionBubbles()
	{
		// The first pass counts friends per map point and starts a slot counter at 0 for each
		// point. The second pass places each friend at its slot, shifted back by half the spread
		// so the group stays centred.
		Dictionary<int, int> dict = new Dictionary<int, int>();
		Dictionary<int, int> dictPosition = new Dictionary<int, int>();

		if(Debug.isDebugBuild)
			Debug.Log(friendInfo.Count);
		for(int i = 0; i < friendInfo.Count; i++)
		{
			if(dict.ContainsKey(friendInfo[i].levelMapPointIndex))
			{
				dict[friendInfo[i].levelMapPointIndex] += 1;
			}
			else
			{
				dict.Add(friendInfo[i].levelMapPointIndex, 1);
				dictPosition.Add(friendInfo[i].levelMapPointIndex, 0);
			}
		}
		for(int i = 0; i < friendInfo.Count; i++)
		{
			int pos = dictPosition[friendInfo[i].levelMapPointIndex];
			int count = dict[friendInfo[i].levelMapPointIndex];
			// With count 3 and offset (0.1, 0, 0.1), off is (0.1, 0, 0.1), so slots 0, 1 and 2 get
			// x and z of -0.1, 0 and 0.1.
			Vector3 off = new Vector3((count - 1) / 2f * offset.x, offset.y, offset.z);
			friendInfo[i].transform.position = Singlet<LevelMap>.Instance.levelMapPoints[friendInfo[i].levelMapPointIndex].point.position + placementOffset + (pos * offset) - off;
			Transform to = friendInfo[i].transform.GetChild(0).GetChild(1);
			Vector3 toLocalPos = to.localPosition;
			// This child moves a quarter of the slot shift in the opposite direction, clamped to
			// ±0.05; for example, slot x 0.1 gives -0.025.
			to.localPosition = new Vector3(Mathf.Clamp((pos * offset.x - off.x) * -0.25f, -0.05f, 0.05f), toLocalPos.y, toLocalPos.z);
			pos++;
			dictPosition[friendInfo[i].levelMapPointIndex] = pos;
			// Only when the last friend at a shared point is placed does one button get created,
			// holding every marker at that point; points with a single friend get no button.
			if(count > 1 && count == pos)
			{
				//create the collider for this Map Point on location
				GameObject go = new GameObject("bubbleButton");
				BoxCollider bc = go.AddComponent<BoxCollider>();
				UIFriendBubble fb = go.AddComponent<UIFriendBubble>();
				// The collider is 20% of the marker's scale.
				Vector3 size = friendInfo[i].transform.localScale * 0.2f;
				
				//shorten the collider the z-axis a little,  otherwise it will block the node link
				size.z *= 0.75f;
				bc.size = size;
				Transform[] transforms = GetFriendTransformByMapPointIndex(friendInfo[i].levelMapPointIndex);
				fb.bubbles = transforms;
				fb.buttonCollider = bc;
				fb.moveDistance = bc.size.x * 0.75f;
				fb.transitionDuration = 0.25f;
				go.transform.position = Singlet<LevelMap>.Instance.levelMapPoints[friendInfo[i].levelMapPointIndex].point.position + placementOffset;
				go.layer = 5;//NGUI Layer
			}
		}
	}
	
	private void ShowBubbles()
	{
		for(int i = 0; i < friendInfo.Count; i++)
		{
			friendInfo[i].transform.gameObject.SetActive(true);
		}
	}
	
	private void HideProgressMap()
	{
		for(int i = 0; i < friendInfo.Count; i++)
		{
			friendInfo[i].transform.gameObject.SetActive(false);
		}
	}
	
	private int GetFriendInfoIndex(string facebookId)
	{
		for(int i = 0; i < friendInfo.Count; i++)
		{
			if(friendInfo[i].fbScore.UserId == facebookId)
				return i;
		}
		// Returns -1 when no friend has that id.
		return -1;
	}
	
	private Transform[] GetFriendTransformByCompletedLevel(int level)
	{
		List<Transform> list = new List<Transform>();
		for(int i = 0; i < friendInfo.Count; i++)
		{
			if(friendInfo[i].levelComplete == level)
				list.Add(friendInfo[i].transform);
		}
		return list.ToArray();
	}
	
	private Transform[] GetFriendTransformByMapPointIndex(int index)
	{
		List<Transform> list = new List<Transform>();
		for(int i = 0; i < friendInfo.Count; i++)
		{
			if(friendInfo[i].levelMapPointIndex == index)
				list.Add(friendInfo[i].transform);
		}
		return list.ToArray();
	}
}
