using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Debug host kept across scenes: holds the display switches and runs the console commands. A
/// typed line (commandInput, then OnCommandSubmit, or Exec directly) is split into words and given
/// to each command group in turn until one handles it. A first word naming a group ("common",
/// "dornevia", "quadetor") sends the rest of the line to that group only; "BattleCarried" on the
/// sortie screen starts GuardiansDebugManager's quest shortcut.
/// </summary>
public class DebugManager : MonoBehaviour
{
	public enum eState
	{
		EnableDebug_DispFps,
		EnableDebug_DispBuildTime,
	}

	private static DebugManager instance;

	private static readonly HashSet<eState> enableStates = new HashSet<eState>();

	/// <summary>Console input line; OnCommandSubmit runs its text.</summary>
	public UIInput commandInput;

	private static readonly string[] COMMAND_CLASSES = { "DebugCommandCommon", "DebugCommandDornevia", "DebugCommandQuadetor" };

	private List<DebugCommandBase> commands;

	/// <summary>The live debug host; one is made (and kept across scenes) on first use.</summary>
	public static DebugManager Instance
	{
		get
		{
			if (instance == null) {
				instance = Object.FindObjectOfType<DebugManager>();
			}
			if (instance == null) {
				GameObject go = new GameObject("DebugManager");
				instance = go.AddComponent<DebugManager>();
			}
			return instance;
		}
	}

	public static bool IsEnableState(eState state)
	{
		return enableStates.Contains(state);
	}

	public static void SetEnableState(eState state, bool enable)
	{
		if (enable) {
			enableStates.Add(state);
		}
		else {
			enableStates.Remove(state);
		}
	}

	/// <summary>Runs one command line; true when a command group handled it.</summary>
	public static bool Exec(string line)
	{
		return Instance.RunCommand(line);
	}

	private void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		else if (instance != this) {
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);
		CreateCommands();
	}

	private void CreateCommands()
	{
		if (commands != null) {
			return;
		}
		// Made by name, so a group left out of the build is simply missing from the console.
		commands = new List<DebugCommandBase>();
		foreach (string name in COMMAND_CLASSES) {
			System.Type type = System.Type.GetType(name);
			if (type != null && typeof(DebugCommandBase).IsAssignableFrom(type)) {
				commands.Add((DebugCommandBase)System.Activator.CreateInstance(type));
			}
		}
	}

	private void Update()
	{
		CreateCommands();
		foreach (DebugCommandBase command in commands) {
			command.UpDate(Time.deltaTime);
		}
	}

	private void OnGUI()
	{
		CreateCommands();
		foreach (DebugCommandBase command in commands) {
			command.OnGui();
		}
	}

	/// <summary>Button handler: runs the text of commandInput, then clears it.</summary>
	public void OnCommandSubmit()
	{
		if (commandInput == null) {
			return;
		}
		string line = commandInput.value;
		commandInput.value = string.Empty;
		RunCommand(line);
	}

	private bool RunCommand(string line)
	{
		CreateCommands();
		string[] args = Split(line);
		if (args.Length == 0) {
			return false;
		}

		bool handled = false;
		DebugCommandBase target = commands.Find((c) => c.GetName() == args[0].ToLower());
		if (args[0] == "BattleCarried" && StartBattleCarried()) {
			handled = true;
		}
		else if (target != null && args.Length > 1) {
			string[] rest = new string[args.Length - 1];
			System.Array.Copy(args, 1, rest, 0, rest.Length);
			handled = target.OnMessage(rest);
		}
		else {
			foreach (DebugCommandBase command in commands) {
				if (command.OnMessage(args)) {
					handled = true;
					break;
				}
			}
		}
		Debug.Log("DebugManager: " + line + (handled ? "" : " (not handled)"));
		return handled;
	}

	/// <summary>
	/// "BattleCarried" on the sortie screen: GuardiansDebugManager's quest shortcut for the quest step
	/// and helper chosen there, in place of their battle. Elsewhere the line is not handled.
	/// </summary>
	private bool StartBattleCarried()
	{
		MenuSortie sortie = Object.FindObjectOfType<MenuSortie>();
		if (sortie == null || !SingletonMonoBehaviour<GuardiansDebugManager>.isInstance) {
			return false;
		}
		const System.Reflection.BindingFlags chosen = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
		Data_supporter supporter = (Data_supporter)typeof(MenuSortie).GetField("dSupp", chosen).GetValue(sortie);
		Data_quest_step step = (Data_quest_step)typeof(MenuSortie).GetField("mStep", chosen).GetValue(sortie);
		GuardiansDebugManager debug = SingletonMonoBehaviour<GuardiansDebugManager>.Instance;
		debug.StartCoroutine(debug.BattleCarried(supporter, step));
		return true;
	}

	/// <summary>Splits on blanks; double quotes keep blanks inside one word.</summary>
	private static string[] Split(string line)
	{
		List<string> words = new List<string>();
		if (string.IsNullOrEmpty(line)) {
			return words.ToArray();
		}
		StringBuilder sb = new StringBuilder();
		bool quoted = false;
		bool any = false;
		foreach (char c in line) {
			if (c == '"') {
				quoted = !quoted;
				any = true;
			}
			else if (!quoted && char.IsWhiteSpace(c)) {
				if (any) {
					words.Add(sb.ToString());
					sb.Length = 0;
					any = false;
				}
			}
			else {
				sb.Append(c);
				any = true;
			}
		}
		if (any) {
			words.Add(sb.ToString());
		}
		return words.ToArray();
	}
}
