// The start: does the host's part. It builds the scenes that the scripts load by name, turns typed
// commands into touches and keys for the engine stand-in's frame loop, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Program {
	/// <summary>
	/// Cap on the frames one command may run: 400 frames of FrameTime (1/30 s) are about 13.3
	/// seconds of game time. After that, Run returns even if the scene never comes to rest.
	/// </summary>
	const int MaxFrames = 400;
	/// <summary>
	/// Set only when the challenge scene is built, so Board throws until "tap btnChallenge" has
	/// loaded it.
	/// </summary>
	static GameChallenge game;

	public static void Main(string[] args) {
		// An optional first argument seeds the generator so that boards repeat from run to run;
		// int.Parse throws on a non-numeric argument.
		if (args.Length > 0) UnityEngine.Random.seed = int.Parse(args[0]);
		Boot();
		Console.Write(Show());
		string line;
		// The loop ends at end of input or after a quit. No screen is printed after the quit.
		while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
			Run(line);
			if (!Application.hasQuit) Console.Write(Show());
		}
	}

	public static void Boot() {
		// These sizes set the camera mapping: with orthographicSize 40, the view spans ±40 world
		// units in height and ±40*480/800 = ±24 in width.
		Screen.width = 480;
		Screen.height = 800;
		Engine.Register("title", Title);
		Engine.Register("GameChallenge", Challenge);
		// LoadLevel only queues the scene, and Settle runs the frames that build it and call its
		// Start. This happens before the first Show.
		Application.LoadLevel("title");
		Settle();
	}

	/// <summary>tap NAME, drag ROW, move, escape, type TEXT or ok; then frames run until the scene is at rest.</summary>
	public static void Run(string command) {
		// The split is at the first space only, so "type two words" keeps "two words" as one
		// argument.
		string[] words = command.Trim().Split(new char[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1] : string.Empty;
		// The first object with that exact name, or null. A tap on a name not in the scene falls
		// through to the "?" line.
		GameObject target = Engine.objects.Find(go => go.name == arg);
		// This is taken before the command runs, so drag and move act on the piece waiting at the
		// current active row.
		Vector3? left = LeftPiece();
		int row;
		if (words[0] == "tap" && target != null) {
			Click(Camera.main.WorldToScreenPoint(target.transform.position));
		} else if (words[0] == "drag" && left != null && int.TryParse(arg, out row)) {
			Global g = Global.getInstace;
			Press(left.Value);
			// The drop point is the first column's world position on the asked row. Pressing on
			// the piece, holding over two frames at this point, then releasing makes a drag, not a
			// click.
			Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(g.OffsetX + g.StartX, g.FirstRowY - row * g.RowStep, 0));
			Press(to);
			Press(to);
			Release(to);
		} else if (words[0] == "move" && left != null) {
			Click(left.Value);
		} else if (words[0] == "escape") {
			// It lasts a single frame, because Engine.Frame clears keyUp and inputString at its
			// end.
			Input.keyUp = "escape";
			Engine.Frame();
		} else if (words[0] == "type") {
			Input.inputString = arg;
			Engine.Frame();
		} else if (words[0] == "ok") {
			// GUI.button holds the rect of the last Button drawn. GUI rects count y from the top
			// and the mouse from the bottom, so the centre is flipped: a rect at y 700, 50 high,
			// on the 800-high screen gives mouse y 800 - 700 - 25 = 75.
			Rect r = GUI.button;
			Click(new Vector3(r.x + r.width / 2, Screen.height - r.y - r.height / 2, 0));
		} else {
			// An unknown command is echoed, and frames still settle afterwards.
			Console.WriteLine("? " + command);
		}
		Settle();
	}

	static void Press(Vector3 at) {
		Input.mousePosition = at;
		Input.mouseButton = true;
		Engine.Frame();
	}

	static void Release(Vector3 at) {
		Input.mousePosition = at;
		Input.mouseButton = false;
		Engine.Frame();
	}

	static void Click(Vector3 at) {
		Press(at);
		Release(at);
	}

	static void Settle() {
		Global g = Global.getInstace;
		// Frames run while the engine has a load, Start or coroutine pending, or while the game
		// reports a move or a collision in progress. This stops at MaxFrames or on quit.
		for (int n = 0; n < MaxFrames && !Application.hasQuit && (Engine.Busy || g.isMakeMove || g.isPumpkinCollide); n++) Engine.Frame();
	}

	static List<GameObject> Pieces() {
		// Prefabs are never in Engine.objects, so only placed pieces, all carrying DragAndDrop,
		// are found.
		return Engine.objects.FindAll(go => go.GetComponent(typeof(DragAndDrop)) != null);
	}

	/// <summary>The screen point of the waiting left piece: the piece nearest the first column of the active row.</summary>
	static Vector3? LeftPiece() {
		Global g = Global.getInstace;
		GameObject nearest = null;
		float best = float.MaxValue;
		foreach (GameObject go in Pieces()) {
			// The target takes the piece's own z, so only the x and y distance decides.
			float d = Vector3.Distance(go.transform.position, new Vector3(g.OffsetX + g.StartX, g.FirstRowY - g.ActiveRow * g.RowStep, go.transform.position.z));
			if (d < best) {
				best = d;
				nearest = go;
			}
		}
		if (nearest == null) return null;
		return Camera.main.WorldToScreenPoint(nearest.transform.position);
	}

	/// <summary>The board as a player sees it: a row of piece kinds each, drawn from the pieces' positions.</summary>
	public static string[] Board() {
		Global g = Global.getInstace;
		int rows = game.board.GetLength(0), cols = game.board.GetLength(1);
		char[][] cells = new char[rows][];
		for (int i = 0; i < rows; i++) cells[i] = new string('.', cols).ToCharArray();
		foreach (GameObject go in Pieces()) {
			Vector3 p = go.transform.position;
			// This is the inverse of placement. For example, with FirstRowY 26 and RowStep 4, a
			// piece at y 2 gives row (26 - 2) / 4 = 6. Rounding absorbs small offsets.
			int col = (int)Math.Round((p.x - g.OffsetX - g.StartX) / g.ColStep), row = (int)Math.Round((g.FirstRowY - p.y) / g.RowStep);
			// Pieces off the grid are left out, and a later piece on the same cell overwrites it.
			// A cell shows the first character of the name, which Instantiate copies from the
			// prefab.
			if (row >= 0 && row < rows && col >= 0 && col < cols) cells[row][col] = go.name[0];
		}
		return Array.ConvertAll(cells, c => new string(c));
	}

	public static string Show() {
		StringBuilder s = new StringBuilder();
		if (Application.loadedLevelName == "title") {
			// The title's clickable objects are listed first, so text lines follow from the second
			// line on.
			foreach (GameObject go in Engine.objects) if (go.name.StartsWith("btn")) s.Append("[" + go.name + "] ");
			s.AppendLine();
		}
		foreach (GameObject go in Engine.objects) {
			TextMesh text = (TextMesh)go.GetComponent(typeof(TextMesh));
			// Only TextMesh texts whose renderer is enabled are shown, so hidden score lines stay
			// out. Every TextMesh object built here also gets a Renderer.
			if (text != null && go.renderer.enabled) s.AppendLine(text.text);
		}
		if (Application.loadedLevelName == "GameChallenge") s.AppendLine(string.Join(Environment.NewLine, Board()));
		// GUI.field is reset each frame and set only by TextField, so the prompt appears only
		// while OnGUI drew the field in the last frame.
		if (GUI.field != null) s.AppendLine("name: " + GUI.field + "_  [ok]");
		return s.ToString();
	}

	static Camera NewCamera() {
		GameObject go = new GameObject("Main Camera");
		go.transform.position = new Vector3(0, 0, -10);
		Camera cam = go.AddComponent<Camera>();
		// The view is 80 units high and 48 wide, centred on the origin.
		cam.orthographicSize = 40;
		return cam;
	}

	static GameObject Box(string name, Vector3 position, Vector3 size, bool prefab = false) {
		GameObject go = new GameObject(name, prefab);
		go.transform.position = position;
		go.AddComponent<Renderer>();
		go.AddComponent<Collider>().size = size;
		return go;
	}

	static void Title() {
		StartScene start = NewCamera().gameObject.AddComponent<StartScene>();
		string[] names = { "btnPlayDynamic", "btnChallenge", "btnScore", "btnExit", "btnRate", "btnMore" };
		Transform[] buttons = new Transform[names.Length];
		// Buttons stand at y 25, 15 … -25 and are 6 units tall, so none overlap. The first maps to
		// screen y (25/40 + 1) * 400 = 650.
		for (int i = 0; i < names.Length; i++) buttons[i] = Box(names[i], new Vector3(0, 25 - i * 10, 0), new Vector3(20, 6, 1)).transform;
		start.btnExit = buttons[3];
		start.btnRate = buttons[4];
		start.btnMore = buttons[5];
		GameObject back = Box("tScoreBack", new Vector3(0, 0, -1), new Vector3(44, 76, 1));
		// The backdrop is hidden and left out of raycasts. At z -1 its front face (-1.5) is nearer
		// than the buttons' (-0.5), so once enabled it takes clicks over them.
		back.renderer.enabled = back.collider.enabled = false;
		start.tScoreBack = back.transform;
		start.tScore = new Transform[10];
		for (int i = 0; i < 10; i++) {
			GameObject t = new GameObject("tScore");
			t.transform.position = new Vector3(0, 30 - i * 6, -2);
			t.AddComponent<Renderer>().enabled = false;
			t.AddComponent<TextMesh>();
			start.tScore[i] = t.transform;
		}
		start.txtScore = new GameObject("txtScore").AddComponent<GUIText>();
		// File.ReadAllText throws if scores.txt is missing beside the program.
		start.txtScore.text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "scores.txt"));
		start.myStyle = new GUIStyle();
	}

	static void Challenge() {
		NewCamera();
		game = new GameObject("GameChallenge").AddComponent<GameChallenge>();
		game.pumpkin = new GameObject[6];
		// Six pumpkin prefabs are named "0" to "5", which is what Board prints per cell.
		for (int i = 0; i < game.pumpkin.Length; i++) game.pumpkin[i] = Piece(i.ToString());
		game.bonus = new GameObject[] { Piece("B") };
		game.goExplosion = new GameObject("explosion", true);
		GameObject score = new GameObject("txtScore");
		score.AddComponent<Renderer>();
		game.txtScore = score.AddComponent<TextMesh>();
		game.auEffect = new GameObject("auEffect").AddComponent<AudioSource>();
		game.auBackMusic = new GameObject("auBackMusic").AddComponent<AudioSource>();
		game.auBackMusic.clip = Clip("music");
		game.acCollision = Clip("acCollision");
		game.acDelete = Clip("acDelete");
		game.acFail = Clip("acFail");
		game.acNextLevel = Clip("acNextLevel");
		game.acLaughter = Clip("acLaughter");
		game.myStyle = new GUIStyle();
		game.textStyle = new GUIStyle();
		game.buttonStyle = new GUIStyle();
		game.exitStyle = new GUIStyle();
	}

	/// <summary>A piece prefab: a box about twice its scale, so that two closing pieces overlap for a frame.</summary>
	static GameObject Piece(string name) {
		GameObject go = Box(name, new Vector3(), new Vector3(2, 2, 2), true);
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<DragAndDrop>();
		return go;
	}

	static AudioClip Clip(string name) {
		AudioClip clip = new AudioClip();
		clip.name = name;
		return clip;
	}
}
