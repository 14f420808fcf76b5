/*
 * Dispatches console commands by reflection. On the first message, Init scans this class's
 * non-public instance methods for CommandAttribute and registers each one under its lowercased
 * name and every alias, so lookup ignores case. ExecCommand checks the word count against the
 * method's parameters and folds surplus words into a trailing string[] parameter. It then invokes
 * the method and treats any non-empty returned string as an error to report with the usage text.
 * An unknown name makes DispCommandList build a list of the primary command names instead.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

/// <summary>
/// 現在ある文字列系のコマンドはまとめちゃったね。
/// </summary>

public class DebugCommandQuadetor : DebugCommandBase
{
	/// <summary>
	/// NameAndAlias is comma-separated: the first entry is the command name and the rest are
	/// aliases, each trimmed. For example, "SetVSyncCount, SetVSync, vsync" yields one name and two
	/// aliases.
	/// </summary>
	[System.AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public CommandAttribute(string nameAndAlias, string usage)
		{
			NameAndAlias = nameAndAlias;
			Usage = usage;
		}

		public string NameAndAlias { get; private set; }
		public string Usage { get; private set; }
	}

	/// <summary>
	/// One registered name. An alias is its own CommandData whose Original points at the primary
	/// entry and whose Method is the primary's method.
	/// </summary>
	class CommandData
	{
		List<CommandData> aliasList;
		
		/// <summary>
		/// Used only for aliases; Method, Original and aliasList stay unset until AddAlias fills
		/// them in.
		/// </summary>
		private CommandData(string name, string usage)
		{
			Name = name;
			Usage = usage;
		}
		
		public CommandData(string nameAndAlias, string usage, MethodInfo method)
		{
			// Example: "LogError, LogE" gives Name "LogError" and one alias "LogE", which shares
			// the usage text.
			string[] names = nameAndAlias.Split(',');
			Name = names[0].Trim();
			Usage = usage;
			Method = method;
			Original = null;
			
			aliasList = new List<CommandData>();
			foreach(string alias in names.Skip(1).Select((s)=>s.Trim())){
				CreateAlias(alias, usage);
			}
		}
		
		public string Name { get; private set; }
		public string Usage { get; private set; }
		public MethodInfo Method { get; private set; }
		public CommandData Original { get; private set; }

		public IEnumerable<CommandData> Alias
		{
			get
			{
				return aliasList;
			}
		}
		
		public bool IsAlias { get { return Original != null; } }
		
		
		void CreateAlias(string aliasName, string usage)
		{
			CommandData alias = new CommandData(aliasName, usage);
			AddAlias(alias);
		}
		
		/// <summary>
		/// The alias gets its own empty list so that enumerating its Alias during AddCommand
		/// recursion finds nothing and stops.
		/// </summary>
		public void AddAlias(CommandData aliasCommand)
		{
			aliasList.Add(aliasCommand);
			aliasCommand.Method = Method;
			aliasCommand.Original = this;
			aliasCommand.aliasList = new List<CommandData>();
		}

		/// <summary>
		/// Declared without override, so this format applies only through a CommandData-typed
		/// reference. It yields, for example, "SetAntiAliasing (SetAA)".
		/// </summary>
		public string ToString()
		{
			if(Alias.Count() > 0){
				return string.Format("{0} ({1})", Name, string.Join(", ", Alias.Select((c)=>c.Name).ToArray()));
			}else{
				return Name;
			}
		}
	}

	/// <summary>
	/// Null until Init runs, and null doubles as the "not initialised" flag. Keys are lowercased
	/// primary names and alias names.
	/// </summary>
	Dictionary<string, CommandData> commandDictionary;
	public override string GetName()
	{
		return "quadetor";
	}

	public override void UpDate(float fDeltaTime)
	{
	}
	
	public override void OnGui()
	{
	}
	
	public override bool OnMessage(string[] args)
	{
		if(!IsInitEnd())
		{
			Init();
		}
		return ExecCommand(args);
	}

	bool IsInitEnd()
	{
		return commandDictionary != null;
	}
	
	void Init()
	{
		commandDictionary = new Dictionary<string, CommandData>();


		// Only private or protected instance methods declared directly in this class are scanned,
		// so a command method made public would not be registered.
		foreach(MethodInfo method in GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			foreach(CommandAttribute attribute in method.GetCustomAttributes(typeof(CommandAttribute), true))
			{
				AddCommand(new CommandData(attribute.NameAndAlias, attribute.Usage, method));
			}
		}
	}
	
	void AddCommand(CommandData command)
	{
		// Assignment by indexer means a repeated name silently replaces the earlier entry.
		commandDictionary[command.Name.ToLower()] = command;
		
		foreach(CommandData alias in command.Alias)
		{
			AddCommand(alias);
		}
	}

	bool ExecCommand(string[] args)
	{
		CommandData command;
		// An example of case-insensitive lookup: "FPS" finds the key "fps" registered for
		// SetLimitFPSCommand.
		bool findCommand = commandDictionary.TryGetValue(args[0].ToLower(), out command); 
		if(findCommand)
		{
			ExecCommand(command, args);
		}
		else
		{
			DispCommandList(args[0]);			
		}

		// True whenever the name matched, even if the argument count was rejected or the command
		// returned an error.
		return findCommand;
	}

	void DispCommandErrorArgs(CommandData command)
	{
		DispCommandError(command, "Argments not match\n" + command.Usage);
	}
	
	
	void ExecCommand(CommandData command, string[] args)
	{
		bool paramsUse = false;
		
		int paramsNum = 0;
		ParameterInfo[] ps = command.Method.GetParameters();
		{
			paramsNum = ps.Length;
			if(paramsNum > 0)
			{
				paramsUse = ps[ps.Length - 1].ParameterType.Equals(typeof(string[]));
			}
		}
		
		// The string[] parameter counts toward paramsNum, so a command like Log needs at least one
		// word after its name.
		if(args.Length - 1 < paramsNum)
		{
			DispCommandErrorArgs(command);
			return;
		}
		
		// Surplus words are accepted only when the last parameter is string[]; otherwise the
		// counts must match exactly.
		if(args.Length - 1 > paramsNum && !paramsUse)
		{
				DispCommandErrorArgs(command);
				return;
		}
		
		string errorStr = null;
		
		if(paramsUse)
		{
			List<object> param = new List<object>();
			// Each fixed parameter takes one word and the rest goes into the array. For example,
			// "Log a b" has paramsNum 1, so the loop runs zero times and the array is ["a", "b"].
			for(int i = 0; i < paramsNum -1; i++)
			{
				param.Add(args[i + 1]);
			}
			
			param.Add(args.Skip(1 + paramsNum - 1).ToArray());
			
			// A void method makes Invoke return null, which casts to a null string and so counts
			// as success.
			errorStr = (string)command.Method.Invoke(this, param.ToArray());
		}
		else
		{
			// Example: "fps 30" invokes SetLimitFPSCommand("30").
			errorStr = (string)command.Method.Invoke(this, args.Skip(1).Select((s) => (object)s).ToArray());
		}
		
		if(!string.IsNullOrEmpty(errorStr))
		{
			DispCommandError(command, errorStr + "\n" + command.Usage);
		}
	}
	
	void DispCommandError(CommandData command, string errorText)
	{
		CommandData current = command;
		// Follows Original back to the primary entry; aliases made by AddAlias are one level deep,
		// so this loops at most once.
		while(current.Original != null)
		{
			current = current.Original;
		}
	}

	void DispCommandList(string commandName)
	{
		System.Text.StringBuilder sb = new StringBuilder();
		sb.AppendFormat("command \"{0}\" not found, display command list", commandName);

		// Aliases are skipped because each already appears in its primary's ToString text.
		foreach(CommandData c in commandDictionary.Values.Where((c) => !c.IsAlias))
		{
			sb.AppendFormat("\n    {0}", c.ToString());
		}
	}
	
	[Command("Log", "Log logText")]
	void LogCommand(string[] args)
	{
	}

	[Command("LogWarning, LogW", "LogWarning warningText")]
	void LogWarningCommand(string[] args)
	{
	}

	[Command("LogError, LogE", "LogError errorText")]
	void LogErrorCommand(string[] args)
	{
	}
	
	
	/// <summary>
	/// A FormatException or OverflowException from int.Parse is caught and its text returned as the
	/// error.
	/// </summary>
	[Command("SetLimitFPS, LimitFPS, fps", "SetLimitFPS targetFPS")]
	string SetLimitFPSCommand(string targetFrameRate)
	{
		try{
			App.targetFrameRate = int.Parse(targetFrameRate);
		}catch(Exception e){
			return e.ToString();
		}
		
		return null;
	}
	
	[Command("SetQuality, quality", "SetQuality qualityLevel")]
	string SetQualityLevel(string qualityLevel)
	{
		try{
			QualitySettings.SetQualityLevel(int.Parse(qualityLevel));
		}catch(Exception e){
			return e.ToString();
		}
		
		return null;
	}
	
	/// <summary>
	/// The parsed value goes to QualitySettings as is; the usage text only lists the expected
	/// values.
	/// </summary>
	[Command("SetAntiAliasing, SetAA", "SetAntiAliasing {0|2|4|8}")]
	string SetAntiAliasingCommand(string antiAliasing)
	{
		try{
			QualitySettings.antiAliasing = int.Parse(antiAliasing);
		}catch(Exception e){
			return e.ToString();
		}
		
		return null;
	}
	
	[Command("SetVSyncCount, SetVSync, vsync", "SetVSyncCount {0|1|2}")]
	string SetVSyncCountCommand(string vSyncCount)
	{
		try{
			QualitySettings.vSyncCount = int.Parse(vSyncCount);
		}catch(Exception e){
			return e.ToString();
		}
		
		return null;
	}
	
	/// <summary>
	/// Reads every public static readable property and then every public static field of SysInfo
	/// via reflection. On success it returns null, so only an exception's text reaches error
	/// reporting.
	/// </summary>
	[Command("SystemInfo, SysInfo", "SystemInfo")]
	string SystemInfoCommand()
	{
		try
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append("SystemInfo");

			Type t = typeof(SysInfo);
			
			foreach(PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Static).Where((p)=>p.CanRead))
			{
				sb.AppendFormat("\n\t{0} : {1}", p.Name, p.GetGetMethod().Invoke(null, null));
			}
			
			foreach(FieldInfo x in t.GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				sb.AppendFormat("\n\t{0} : {1}", x.Name, x.GetValue(null));
			}
		}
		catch(Exception e){
			return e.ToString();
		}
		
		return null;
	}
}
