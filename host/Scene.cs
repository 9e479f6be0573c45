// The start: builds the game's scene as the engine would load it (art is blank, named
// placeholders), runs its frames and takes the player's commands. Tests use the same scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HyperCasual.Gameplay;
using Lean.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scene
{
	// Placeholders that start hidden, and the ones placed under each panel (its first name).
	static readonly string[] hidden = { "skinObject", "challengeObject", "skinPopUpObject", "skinNotification", "perfectPrefab", "cellPrefab", "retryPopUp", "unlockCondition" };
	/// <summary>
	/// Each row's first name must already be a placeholder when the row is read. Rows go in order,
	/// so skinPopUp moves under skinPopUpObject before its own children move under it.
	/// </summary>
	static readonly string[][] panels =
	{
		new[] { "homeObject", "homeBlackCircle", "homeBall", "tapToDunk", "skinHomeButton", "challengeHomeButton", "challengeButton", "skinButton", "newSkinTarget", "NoAdsButton", "RestoreButton" },
		new[] { "skinObject", "skinsTitleText", "skinsOkText" },
		new[] { "skinPopUpObject", "skinPopUp" },
		new[] { "skinPopUp", "skinPopUpFlash", "skinPopUpSprite", "skinPopUpDescription", "skinPopUpButton" },
		new[] { "skinNotification", "skinNotificationImage" },
		new[] { "unlockCondition", "unlockConditionText" },
		new[] { "challengeObject", "challengeTitleText", "challengeOkText" },
		new[] { "challengeSuccessObject", "challengeSuccessText", "scoreText3" },
		new[] { "challengeFailedObject", "challengeFailedText" },
		new[] { "rewardedVideoObject", "rewardedYesButtonTransform", "RewardedTimer", "RewardedBall" },
		new[] { "scoreContainer", "scoreText1", "chainPerfectText" },
		new[] { "gameOverObject", "gameOverText", "scoreText2", "timeOutGameOverText" },
		new[] { "timeOutContainer", "timeOutText" },
		new[] { "timerBarContainer", "timerBar", "timerImage" },
	};

	/// <summary>
	/// Filled anew by each Load; Placeholder(name) searches it.
	/// </summary>
	static List<GameObject> placeholders;
	static Transform canvas;
	static Transform prefabs;
	static Hoop[] hoops;
	static GameObject ground;

	public static void Load()
	{
		Engine.Unload();
		placeholders = new List<GameObject>();
		LeanLocalization.LoadPhrases(Path.Combine(AppContext.BaseDirectory, "Localization", "English.txt"));

		canvas = new GameObject("Canvas").transform;
		Camera camera = Make<Camera>("Main Camera");
		Make<EventSystem>("EventSystem");
		prefabs = new GameObject("Prefabs").transform;
		// Kept inactive: FindObjectOfType skips inactive objects, so the prefab ball and modes
		// under it are never what Do finds or clicks.
		prefabs.gameObject.SetActive(false);
		ground = Make<Collider2D>("Ground").gameObject;
		// Ball.OnCollisionEnter2D reacts only to this tag, and the ground command collides with
		// this object.
		ground.tag = "Ground";
		Walls walls = Make<Walls>("Walls");
		Fill(walls.references, walls.transform);
		Transform ballStart = new GameObject("BallStartPosition").transform;

		// Made before InventoryManager, whose Awake shows the saved ball on UIManager's home screen.
		UIManager ui = Make<UIManager>("UIManager");
		// The real camera is given, so Fill makes no placeholder Camera for it.
		Fill(ui.references, canvas, ("mainCamera", camera));
		// challengeObject and skinObject are the placeholders Fill just made; their own references
		// go under them.
		ChallengeUI challengeUI = ui.references.challengeObject;
		Fill(challengeUI.references, challengeUI.transform);
		SkinUI skinUI = ui.references.skinObject;
		Fill(skinUI.references, skinUI.transform);
		foreach (CustomFilledButton button in new[] { ui.references.skinHomeButton, ui.references.challengeHomeButton })
			Fill(button.references, button.transform);
		ui.references.homeBall.gameObject.AddComponent<Image>();
		foreach (GameObject result in new[] { ui.references.gameOverObject, ui.references.challengeSuccessObject, ui.references.challengeFailedObject })
			result.AddComponent<Button>();
		// Moved under the inactive Prefabs, so the template stays hidden and out of Show.
		ui.references.newSkinPrefab.transform.SetParent(prefabs);
		ui.references.skinPopUp.localPosition = new Vector3(0, -100);
		ui.references.skinNotification.localPosition = new Vector3(0, 100);
		// Placeholder(name) throws when no placeholder has that name, so every name here must come
		// from a Fill above.
		foreach (string[] panel in panels)
			foreach (string name in panel.Skip(1))
				Placeholder(name).transform.SetParent(Placeholder(panel[0]).transform);
		// Hidden after parenting, so a hidden panel also hides everything now under it.
		foreach (GameObject placeholder in placeholders.Where(p => hidden.Contains(p.name)))
			placeholder.SetActive(false);

		Ball ballPrefab = Make<Ball>("Ball", prefabs);
		ballPrefab.gameObject.AddComponent<Rigidbody2D>();
		ballPrefab.gameObject.AddComponent<Collider2D>();
		Fill(ballPrefab.references, ballPrefab.transform);
		// Off at start: IsBurning reads fire's activeSelf, and StartBurn does nothing while it is
		// on.
		ballPrefab.references.fire.SetActive(false);
		ballPrefab.references.softFire.SetActive(false);
		// Order counts: the first ball is always unlocked, and the achievements below unlock balls
		// 1 and 2.
		BallParameters[] balls = { Ball("BALL_CLASSIC", ballPrefab), Ball("BALL_TENNIS", ballPrefab), Ball("BALL_BOWLING", ballPrefab) };
		Make<InventoryManager>("InventoryManager").references.ballParameters = balls;

		Make<AchievementManager>("AchievementManager").references.achievements = new[]
		{
			Achievement(AchievementKeys.ChainedPerfect, 3, balls[1].Id, "ACHIEVEMENT_CHAINED_PERFECT"),
			Achievement(AchievementKeys.Bounce, 30, balls[2].Id, "ACHIEVEMENT_BOUNCE"),
		};

		// StartChallenge and the challenge cells use the indexes of this list.
		Make<ChallengeManager>("ChallengeManager").references.challenges = new[]
		{
			new Challenge { ChallengeId = "COLORED", Time = 20, goal = 5, description = "CHALLENGE_COLORED", gameMode = Mode<ColoredHoopsMode>(walls, ballStart) },
			new Challenge { ChallengeId = "CHAOS", Time = -1, goal = 5, description = "CHALLENGE_CHAOS", gameMode = Mode<ChaosHoopsGameMode>(walls, ballStart) },
			new Challenge { ChallengeId = "CRAZY", Time = 20, goal = 5, description = "CHALLENGE_CRAZY", gameMode = Mode<CrazyHoopGameMode>(walls, ballStart), challengeSpecialBall = Ball("BALL_SPECIAL", ballPrefab) },
		};

		HoopsManager hoopsManager = Make<HoopsManager>("HoopsManager");
		hoopsManager.HoopNetCollider = Make<Collider2D>("HoopNetCollider").gameObject;
		// Three per side. hoops lists left before right, so HoopInPlay prefers a left hoop when
		// both are in play.
		hoopsManager.references.leftHoops = Enumerable.Range(0, 3).Select(i => Hoop("LeftHoop" + i)).ToArray();
		hoopsManager.references.rightHoops = Enumerable.Range(0, 3).Select(i => Hoop("RightHoop" + i)).ToArray();
		hoops = hoopsManager.references.leftHoops.Concat(hoopsManager.references.rightHoops).ToArray();

		// No parent: these placeholders sit outside the canvas and get no Text.
		Fill(Make<GameManager>("GameManager").references, null, ("NormalGameModePrefab", Mode<NormalGameMode>(walls, ballStart)));
		Make<AdManager>("AdManager");
		Make<IAPManager>("IAPManager");
		Make<DebugManager>("DebugManager");

		Engine.Frame();
	}

	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent);
		return gameObject.AddComponent<T>();
	}

	// Makes a named placeholder for each empty scene reference, but for the given values.
	static void Fill(object references, Transform parent, params (string name, object value)[] values)
	{
		// Only public fields. Fields that are not Unity objects, already hold one, or are named
		// newSkin keep their value.
		foreach (FieldInfo field in references.GetType().GetFields())
		{
			// No match gives the default tuple, whose name is null. A given value is set even when
			// it is null or the field is already set.
			var given = values.FirstOrDefault(v => v.name == field.Name);
			if (given.name != null)
				field.SetValue(references, given.value);
			else if (field.GetValue(references) == null && typeof(Object).IsAssignableFrom(field.FieldType) && field.Name != "newSkin")
				field.SetValue(references, Placeholder(field.FieldType, field.Name, parent));
		}
	}

	static Object Placeholder(Type type, string name, Transform parent)
	{
		// Assets such as Sprite get a bare instance with no GameObject; the type needs a
		// parameterless constructor.
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			Object asset = (Object)Activator.CreateInstance(type);
			asset.name = name;
			return asset;
		}
		GameObject gameObject = new GameObject(name);
		gameObject.transform.SetParent(parent);
		placeholders.Add(gameObject);
		// On the screen, a bare object, a button or a panel shows its name; the timer bar is shown apart.
		if ((type == typeof(GameObject) || type == typeof(Button) || typeof(Transform).IsAssignableFrom(type)) && !name.StartsWith("timerBar") && parent != null && (parent == canvas || parent.parent == canvas))
			gameObject.AddComponent<Text>();
		if (type == typeof(GameObject))
			return gameObject;
		// A Transform field gets the new object's own transform instead of a second component.
		return typeof(Transform).IsAssignableFrom(type) ? gameObject.transform : gameObject.AddComponent(type);
	}

	static GameObject Placeholder(string name)
	{
		// Last, so a repeated name gives the newest; throws InvalidOperationException when none
		// matches.
		return placeholders.Last(p => p.name == name);
	}

	static BallParameters Ball(string id, Ball prefab)
	{
		// Every ball shares one prefab; only the id and the sprite's name differ.
		return new BallParameters
		{
			name = id,
			Id = id,
			Prefab = prefab,
			homeSprite = new Sprite { name = id },
			NormalSwishColor = Color.white,
			OnFireSwishColor = new Color(1f, 0.5f, 0f, 1f),
			PerfectStrings = new[] { "PERFECT_GOOD", "PERFECT_GREAT", "PERFECT_FIRE", "PERFECT_AMAZING", "PERFECT_UNSTOPPABLE" },
		};
	}

	static Achievement Achievement(AchievementKeys key, int target, string skinId, string description)
	{
		return new Achievement { name = key.ToString(), key = key, target = target, skinId = skinId, description = description };
	}

	static T Mode<T>(Walls walls, Transform ballStart) where T : GameMode
	{
		// Made under the inactive Prefabs; ChallengeManager plays an Instantiate copy.
		T mode = Make<T>(typeof(T).Name, prefabs);
		// Each mode type needs a public field named references, else GetField gives null and
		// GetValue throws.
		Fill(typeof(T).GetField("references").GetValue(mode), null,
			("ballStartPosition", ballStart), ("firstImpulseForce", new Vector2(2f, 8f)), ("impulseForce", new Vector2(2f, 6f)), ("walls", walls));
		return mode;
	}

	static Hoop Hoop(string name)
	{
		Hoop hoop = Make<Hoop>(name);
		Fill(hoop.references, hoop.transform);
		// Hoops start hidden, so HoopInPlay finds none until one is placed.
		hoop.gameObject.SetActive(false);
		return hoop;
	}

	// The hoop that the ball can go through now.
	static Hoop HoopInPlay()
	{
		// Null when no hoop is in play; rim and hoop then only run a frame.
		return hoops.FirstOrDefault(h => h.gameObject.activeInHierarchy && h.references.borderCollider.enabled);
	}

	// Runs one command; `show` gives what the screen shows.
	public static string Do(string command)
	{
		// Extra spaces are dropped. click and wait read words[1] and throw when it is missing.
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		Ball ball = Object.FindObjectOfType<Ball>();
		// An unknown or empty command does nothing and returns an empty string.
		switch (words.FirstOrDefault())
		{
			case "click":
				// FindObjectsOfType skips inactive objects, so only public methods on active
				// components count; the first match wins.
				MonoBehaviour target = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(c => c.GetType().GetMethod(words[1]) != null);
				if (target == null)
					return "no button " + words[1] + " on the screen\n";
				// An optional third word is parsed as the method's one int argument.
				target.GetType().GetMethod(words[1]).Invoke(target, words.Length > 2 ? new object[] { int.Parse(words[2]) } : null);
				Engine.Frame();
				break;
			case "tap":
				Engine.Frame(true);
				break;
			case "rim":
				// Marks the rim touched, so the next hoop command scores without a swish.
				HoopInPlay()?.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ball.gameObject));
				Engine.Frame();
				break;
			case "hoop":
				HoopInPlay()?.gameObject.SendMessage("OnTriggerEnter2D", ball.GetComponent<Collider2D>());
				Engine.Frame();
				break;
			case "ground":
				// With no ball, only a frame runs.
				ball?.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ground));
				Engine.Frame();
				break;
			case "wait":
				// Runs frames until their summed length reaches the seconds given, and 0 runs
				// none. Parsed invariantly, so 0.5 reads the same in any culture.
				for (float t = 0; t < float.Parse(words[1], CultureInfo.InvariantCulture); t += Engine.FrameLength)
					Engine.Frame();
				break;
			case "show":
				return Show();
		}
		return "";
	}

	// Every active Text (not under a faded-out group), the timer and the home button fills.
	public static string Show()
	{
		StringBuilder screen = new StringBuilder();
		foreach (Text text in Object.FindObjectsOfType<Text>().Where(Visible))
			screen.AppendLine(text.name + ": " + text.text.Replace("\n", " / "));
		UIManager.EditorReferences ui = UIManager.instance.references;
		// The timer reads 0 while its container is hidden. Values take two decimals, so a
		// half-full bar gives 0.50.
		screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "timer {0:0.00}, skins {1:0.00}, challenges {2:0.00}",
			ui.timerBarContainer.gameObject.activeInHierarchy ? ui.timerBar.anchorMax.x : 0,
			ui.skinHomeButton.references.fillImage.fillAmount, ui.challengeHomeButton.references.fillImage.fillAmount));
		return screen.ToString();
	}

	static bool Visible(Text text)
	{
		// Only an alpha of exactly 0 on the text or any parent hides it; a half-faded group still
		// counts.
		for (Transform t = text.transform; t != null; t = t.parent)
		{
			CanvasGroup group = t.GetComponent<CanvasGroup>();
			if (group != null && group.alpha == 0)
				return false;
		}
		return true;
	}
}
