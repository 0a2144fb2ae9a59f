// The engine's part of the start: starts the server stand-in, points the game's addresses at it, builds the
// objects of the first scene (LoadingScene) as the scene holds them and runs the player loop until the game asks
// for the next scene or the time limit passes. Prints the log, the server's requests and the scene asked for.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public static class LoadingScene
{
	/// <summary>The fixed host names the game's code names; all are sent to the server stand-in.</summary>
	public static readonly string[] Hosts = { "game-server.example", "versions.example", "ws.ads-server.example", "analytics.example" };

	public static void PointAt(GameServer.Server server)
	{
		foreach (var host in Hosts)
		{
			HostMapping.Map(host, "127.0.0.1:" + server.Port);
		}
	}

	/// <summary>
	/// The objects that live through every scene (DontDestroyOnLoad): Utilities with Globals and what the game finds
	/// beside it, and the AudioController. Made inactive, then woken together, as a scene load wakes its objects.
	/// </summary>
	public static GameObject BuildPersistent()
	{
		var persistent = Persistent();
		Wake(persistent);
		return persistent[0];
	}

	static GameObject[] Persistent()
	{
		return new[]
		{
			Inactive("Utilities", typeof(UserPreferences), typeof(BackManager), typeof(Globals), typeof(AdsController),
				typeof(LanguageController), typeof(Tournaments), typeof(LootBoxesManager), typeof(PushNotifications)),
			Inactive("AudioController", typeof(AudioController)),
		};
	}

	/// <summary>LoadingScene's objects: the persistent ones, the controller with ServerCommunication and the loading canvas.</summary>
	public static LoadingCanvasController Build()
	{
		SceneManager.SetActive("LoadingScene");
		var persistent = Persistent();
		var controller = Inactive("LoadingSceneController", typeof(ServerCommunication), typeof(LoadingSceneController));
		var canvas = Inactive("LoadingCanvas");
		new GameObject("BlockingInputPanel").transform.SetParent(canvas.transform);
		var loadingCanvas = canvas.AddComponent<LoadingCanvasController>();
		loadingCanvas.animator = canvas.AddComponent<Animator>();
		Wake(persistent[0], persistent[1], controller, canvas);
		return loadingCanvas;
	}

	/// <summary>A new inactive object with the components: a scene's objects are made first, then woken together.</summary>
	public static GameObject Inactive(string name, params Type[] components)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		foreach (var type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	public static void Wake(params GameObject[] objects)
	{
		foreach (var go in objects)
		{
			go.SetActive(true);
		}
	}

	/// <summary>Runs frames until the canvas slides in (the animation event then loads the scene) and the next scene is loaded.</summary>
	public static string Run(LoadingCanvasController canvas, int maxFrames)
	{
		if (!Engine.RunUntil(() => canvas.animator.GetBool("LoadingCanvasSlideIn"), maxFrames))
		{
			return null;
		}
		canvas.StartLoadingAsyncScene();
		Engine.RunUntil(() => SceneManager.history.Count > 0, 10);
		return SceneManager.history.LastOrDefault();
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		int seconds = args.Length > 0 ? int.Parse(args[0]) : 30;
		var server = new GameServer.Server();
		server.Start(int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var port) ? port : 0);
		LoadingScene.PointAt(server);
		Debug.echo = true;
		Social.StandIn.UserId = Social.StandIn.UserId == null ? "g1234567890" : Social.StandIn.UserId == "" ? null : Social.StandIn.UserId;
		Console.WriteLine("server stand-in: " + server.Address);
		Console.WriteLine("sign-in stand-in: " + (Social.StandIn.UserId == null ? "fails" : "succeeds for " + Social.StandIn.UserId));

		var canvas = LoadingScene.Build();
		string next = LoadingScene.Run(canvas, (int)(seconds / Engine.FrameTime));

		Console.WriteLine();
		var requests = server.Requests;
		var replies = server.Replies;
		for (int i = 0; i < requests.Count; i++)
		{
			Console.WriteLine("server got /" + requests[i].Path + " " + requests[i].Body);
			Console.WriteLine("  and replied " + replies[i]);
		}
		Console.WriteLine("next scene: " + (next ?? "(none within " + seconds + " s)"));
		server.Stop();
		return next == null ? 1 : 0;
	}
}
