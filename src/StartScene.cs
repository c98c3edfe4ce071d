/*
 * Runs a start menu: on each left click it casts a ray from this object's camera, and the hit
 * object's name picks an action, such as starting one of two game modes, showing the score board,
 * exiting, or opening a link. Start loads two stored best scores into the Global singleton and
 * prepares ads. Once the board is shown, OnGUI fills ten text meshes from txtScore.
 */
using UnityEngine;

public class StartScene : MonoBehaviour
{
	public Transform btnMore;
	public Transform btnRate;
	public Transform btnExit;
	
	private bool isScoreShow = false;
	public GUIText txtScore;
	public GUIStyle myStyle;
	
	public Transform tScoreBack;
	public Transform[] tScore;
	// Update is called once per frame
	void Update () 
	{
		
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = camera.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.transform.name=="btnPlayDynamic")
				{
					// The score and Mode are set before LoadLevel, so the next scene can read them
					// from the singleton.
					Global.getInstace.score=0;
					Global.getInstace.Mode=1;
					Application.LoadLevel("GamePlay");
				}
				if (hit.transform.name=="btnChallenge")
				{
					Global.getInstace.Mode=2;
					Global.getInstace.score=0;
					Application.LoadLevel("GameChallenge");
				}
				if (hit.transform.name=="btnScore")
				{
					// Nothing here sets this back to false, so the board stays visible once
					// opened.
					isScoreShow=true;
				}
				
				if (hit.transform.name=="btnExit")
				{
					Exit();
				}
				
				if (hit.transform.name=="btnRate")
				{
					Application.OpenURL("market://details?id=com.syveto.kill.pumpkin");
				}
				
				if (hit.transform.name=="btnMore")
				{
					Application.OpenURL("http://market.android.com/search?q=pub:\"syveto\"");
				}
				
			}
		}
		
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Exit();
		}
		
		
	}
	
	void OnGUI()
	{
		
		if (isScoreShow)
		{
			tScoreBack.collider.enabled=true;
			tScoreBack.renderer.enabled=true;
			
			foreach(Transform t in tScore)
			{
				t.renderer.enabled=true;
				t.renderer.material.color=Color.black;
			}
			
			// The first ten lines of txtScore must each hold a name, a tab and a score, and tScore
			// needs ten entries, or this throws. For example, "Ann\t50" on the first line shows
			// "1.Ann     50".
			string[] lines=txtScore.text.Split('\n');
			int i=0;
			for (i=0;i<10;i++)
			{
				string[] nameAndScore=lines[i].Split('\t');
				TextMesh textMesh = (TextMesh)tScore[i].GetComponent(typeof(TextMesh));
				textMesh.text=(i+1).ToString()+"."+nameAndScore[0]+"     "+nameAndScore[1];
		
			}
		}
	}
	
	void Exit()
	{
		Global.getInstace.isExit=true;
		Global.getInstace.ShowAdmobInterstital();
	}
	
	
	// Use this for initialization
	void Start () 
	{
		Global.getInstace.CreateAndLoadInterstitial();
		Application.targetFrameRate=30;
		
		int best;
		string bestPlayer;
		
		// Missing keys yield PlayerPrefs defaults.
		best=PlayerPrefs.GetInt("BEST SCORE");
		bestPlayer=PlayerPrefs.GetString("BEST PLAYER NAME");
		Global.getInstace.setHighScore(best,bestPlayer);
		
		best=PlayerPrefs.GetInt("BEST CHALLENGE SCORE");
		bestPlayer=PlayerPrefs.GetString("BEST CHALLENGE PLAYER NAME");
		Global.getInstace.setHighChanllengeScore(best,bestPlayer);
		
		Global.getInstace.CreateBanner();
		
	}
	

}
