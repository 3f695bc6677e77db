/*
 * Registers a set of remote debug commands with CommandInterface and implements their handlers,
 * each of which pulls its arguments from CommandParameters in a fixed order, acts on the running
 * scene, engine settings or static members found by reflection, and reports results or errors back
 * through CommandInterface.Send. Game objects are mostly looked up by name with GameObject.Find.
 * The only state kept between commands is the set of objects switched off by 'deactivate', which
 * 'activate' consults because GameObject.Find cannot see inactive objects. The 'log' command swaps
 * which of three callbacks receives Unity log messages, and forwarding stays on until it is
 * switched off.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;


//General commands. This is a class just for organizational purposes
public class GeneralCommands
{
	/// <summary>
	/// Selects what EnableComponent does to the component: switch it on, switch it off, or invert
	/// its current state.
	/// </summary>
	enum EnableType
	{
		Enable,
		Disable,
		Toggle,
	}

	/// <summary>
	/// Remembers objects switched off by CmdDeactivate so that CmdActivate can still find them by
	/// name, since GameObject.Find only returns active objects; CmdActivate removes an entry when
	/// it reactivates that object.
	/// </summary>
	private HashSet<GameObject> _deactivatedGOs = new HashSet<GameObject>();

	/// <summary>
	/// Constructing the object is what makes the commands available; the handlers are instance
	/// methods, so they all share this object's set of deactivated objects.
	/// </summary>
	public GeneralCommands()
	{
		// ping and pong reply with each other's word, which lets a client check that the
		// connection answers.
		CommandInterface.RegisterCommand("ping", 
										delegate(CommandParameters o){ CommandInterface.Send("pong"); },
										"ping");
		
		CommandInterface.RegisterCommand("pong", 
										delegate(CommandParameters o){ CommandInterface.Send("ping"); },
										"pong");
		
		CommandInterface.RegisterCommand("deactivate", 
										CmdDeactivate,
										"deactivate myGameObject (Deactivates all children recursively on 'myGameObject')");
		
		CommandInterface.RegisterCommand("activate", 
										CmdActivate,
										"activate myGameObject (Activates all children recursively on 'myGameObject')");
		
		CommandInterface.RegisterCommand("listvars", 
										CmdListClassVariables,
										"listvars ClassName (Lists all changeable variables in class 'ClassName')");
		
		CommandInterface.RegisterCommand("setvar", 
										CmdAssignVariable,
										"setvar ClassName.staticMemberName value (Change static member value)");
		
		CommandInterface.RegisterCommand("load", 
										CmdLoadLevel,
										"load levelname (Runs Application.LoadLevel(levelname))");

		
		CommandInterface.RegisterCommand("targetfps", 
										CmdFPS,
										"targetfps 30 (Sets target framerate to 30)");

		CommandInterface.RegisterCommand("timescale", 
										CmdTimeScale,
										"timescale 0.1 (Sets timescale to 0.1)");
		
		CommandInterface.RegisterCommand("log", 
										CmdShowLog,
										"log {off,normal,stack,stackerror} (outputs Unity log over connection)");

		
		CommandInterface.RegisterCommand("move", 
										CmdMove,
										"move myGameObject x y z (moves myGameObject to x y z)");
		
		CommandInterface.RegisterCommand("listgos", 
										CmdListGameObjects,
										"listgos [myGameObject] (lists gameobjects children of myGameObject, or all root objects if myGameObject is not set)");
		
		CommandInterface.RegisterCommand("listcomponents", 
										CmdListComponents,
										"listcomponents myGameObject (lists all components on myGameObject)");
		
		CommandInterface.RegisterCommand("fog", 
										CmdFog,
										"rs_fog {1,0} (turns fog on or off)");

		CommandInterface.RegisterCommand("enable", 
										CmdEnable,
										"enable myGameObject ComponentType (enables ComponentType on myGameObject)");
		
		CommandInterface.RegisterCommand("disable", 
										CmdDisable,
										"disable myGameObject ComponentType (disables ComponentType on myGameObject)");
		
		CommandInterface.RegisterCommand("toggle", 
										CmdToggle,
										"toggle myGameObject ComponentType (disables/enables ComponentType on myGameObject)");
		
		CommandInterface.RegisterCommand("camerafov", 
										CmdCameraFoV,
										"camerafov myGameObject fov (sets fov on myGameObject's camera)");
		
		CommandInterface.RegisterCommand("cameranear", 
										CmdCameraNearPlane,
										"cameranear myGameObject distance (sets near distance on myGameObject's camera)");
		
		CommandInterface.RegisterCommand("camerafar", 
										CmdCameraFarPlane,
										"camerafar myGameObject distance (sets far distance myGameObject's camera)");
		
		CommandInterface.RegisterCommand("sleeptimeout", 
										CmdSleepTimeout,
										"sleeptimeout 100 (Sets the sleep timeout to 100 seconds. Set to 0 for never sleep)");
	}
	
	/// <summary>
	/// Shared lookup for the camera commands: on a miss it reports the name to the client and
	/// returns null, so callers only need to return.
	/// </summary>
	GameObject FindGoOrSendError(string __goName)
	{
		GameObject go = GameObject.Find(__goName);
		if(go == null)
		{
			CommandInterface.Send("Unable to find GO: " + __goName);
			return null;
		}
		
		return go;
	}

	void CmdCameraFoV(CommandParameters __parameters)
	{
		// Both arguments are read before the lookup, so 'camerafov Main 60' consumes the name
		// 'Main' and the value 60 even when the object is missing.
		string obj = __parameters.ReadString();
		float f = __parameters.ReadFloat();
		
		GameObject go = FindGoOrSendError(obj);
		if(go == null)
			return;
		
		go.camera.fieldOfView = f;
	}

	/// <summary>
	/// Same pattern as CmdCameraFoV, writing the camera's near clip distance instead.
	/// </summary>
	void CmdCameraNearPlane(CommandParameters __parameters)
	{
		string obj = __parameters.ReadString();
		float f = __parameters.ReadFloat();
		
		GameObject go = FindGoOrSendError(obj);
		if(go == null)
			return;
		
		go.camera.nearClipPlane = f;
	}

	/// <summary>
	/// Same pattern as CmdCameraFoV, writing the camera's far clip distance instead.
	/// </summary>
	void CmdCameraFarPlane(CommandParameters __parameters)
	{
		string obj = __parameters.ReadString();
		float f = __parameters.ReadFloat();
		
		GameObject go = FindGoOrSendError(obj);
		if(go == null)
			return;
		
		go.camera.farClipPlane = f;
	}

	void CmdSleepTimeout(CommandParameters __parameters)
	{
		int secs = __parameters.ReadInt();
		
		// Zero is mapped to -1, Unity's never-sleep value; any other number is taken as seconds,
		// so 'sleeptimeout 100' sets 100.
		if(secs == 0)
			Screen.sleepTimeout = -1;
		else
			Screen.sleepTimeout = secs;
	}

	void CmdEnable(CommandParameters __parameters)
	{
		EnableComponent(EnableType.Enable, __parameters);
	}
	
	void CmdDisable(CommandParameters __parameters)
	{
		EnableComponent(EnableType.Disable, __parameters);
	}
	
	void CmdToggle(CommandParameters __parameters)
	{
		EnableComponent(EnableType.Toggle, __parameters);
	}	
	
	/// <summary>
	/// Reads the object name, then a component type name that GetComponent(string) resolves, e.g.
	/// 'enable Player Light'.
	/// </summary>
	void EnableComponent(EnableType __enableType, CommandParameters __parameters)
	{
		string objName = __parameters.ReadString();
		string componentName = __parameters.ReadString();
		
		GameObject go = GameObject.Find(objName);
		if(go == null)
		{
			CommandInterface.Send("Unable to find GO: " + objName);
			return;
		}
		
		Component c = go.GetComponent(componentName);
		if(c == null)
		{
			CommandInterface.Send("Could not find component '" + componentName + "' on " + objName);
			return;
		}
		
		bool enable = false;
		
		// For Toggle the new state is the inverse of IsEnabled, which reports false for types it
		// does not know, so toggling such a component asks to enable it and EnableComponent then
		// reports the type as unsupported.
		if(__enableType == EnableType.Enable)
			enable = true;
		else if(__enableType == EnableType.Disable)
			enable = false;
		else if(__enableType == EnableType.Toggle)
			enable = !IsEnabled(c);
		
		EnableComponent(c, enable);
	}

	/// <summary>
	/// Reads the enabled flag from the five component families that have one; the checks run in
	/// order, so a MonoBehaviour is matched before any later case.
	/// </summary>
	static bool IsEnabled(Component __comp)
	{
		if(__comp is MonoBehaviour)
			return (__comp as MonoBehaviour).enabled;
		else if(__comp is Camera)
			return (__comp as Camera).enabled;
		else if(__comp is Collider)
			return (__comp as Collider).enabled;
		else if(__comp is Light)
			return (__comp as Light).enabled;
		else if(__comp is Renderer)
			return (__comp as Renderer).enabled;
		
		return false;
	}
	
	/// <summary>
	/// Mirrors IsEnabled's type list; any other component type, such as Transform, is left
	/// unchanged and its type name is sent to the client.
	/// </summary>
	static void EnableComponent(Component __comp, bool __enable) 
	{
		if(__comp is MonoBehaviour)
			(__comp as MonoBehaviour).enabled = __enable;
		else if(__comp is Camera)
			(__comp as Camera).enabled = __enable;
		else if(__comp is Collider)
			(__comp as Collider).enabled = __enable;
		else if(__comp is Light)
			(__comp as Light).enabled = __enable;
		else if(__comp is Renderer)
			(__comp as Renderer).enabled = __enable;
		else
			CommandInterface.Send("Cannot enable/disable component of type: " + __comp.GetType().ToString());
	}	
	
	void CmdFog(CommandParameters __parameters)
	{
		int enable = __parameters.ReadInt();
		
		// Any non-zero value turns fog on, so 'fog 2' behaves like 'fog 1'.
		if(enable == 0)
			RenderSettings.fog = false;
		else
			RenderSettings.fog = true;
	}
	

	void CmdFPS(CommandParameters __parameters)
	{
		int fps = __parameters.ReadInt();
		// The value is echoed to the client before it is applied to Application.targetFrameRate.
		CommandInterface.Send("Setting target fps to " + fps);
		Application.targetFrameRate = fps;
	}
	
	void CmdMove(CommandParameters __parameters)
	{
		string goName = __parameters.ReadString();
		float x = __parameters.ReadFloat();
		float y = __parameters.ReadFloat();	
		float z = __parameters.ReadFloat();
		// All three coordinates are read before the lookup, and the position is applied in world
		// space through transform.position.
		Vector3 pos = new Vector3(x, y, z);
		
		GameObject go = GameObject.Find(goName);
		if(go == null)
		{
			CommandInterface.Send("Could not find GO: " + goName);
			return;
		}
		
		go.transform.position = pos;
	}
	
	void CmdListGameObjects(CommandParameters __parameters)
	{
		GameObject go = null;
		// Unread > 0 means an object name was supplied; with no argument go stays null and the
		// root listing below runs.
		if(__parameters.Unread > 0)
		{
			string goName = __parameters.ReadString();
			go = GameObject.Find(goName);
			
			if(go == null)
			{
				CommandInterface.Send("Could not find GO: " + goName);
				return;
			}
		}
			
		if(go != null)
		{
			List<string> children = new List<string>();
			// Iterating a Transform yields only its direct children, so grandchildren are not
			// listed; each child is sent as its full '/'-joined path from Support.BuildFullName,
			// sorted alphabetically.
			foreach(Transform t in go.transform)
			{
				children.Add(Support.BuildFullName(t, "/"));
			}
			
			children.Sort(delegate(string a,string b){ return a.CompareTo(b); });
			foreach(string s in children)
			{
				CommandInterface.Send(s);
			}		
		}
		else
		{
			// FindObjectsOfType returns active loaded objects; keeping those without a parent
			// leaves the scene roots, e.g. 'Level' is listed but 'Level/Floor' is not.
			List<Transform> transforms = new List<Transform>(UnityEngine.Object.FindObjectsOfType(typeof(Transform)) as Transform[]);
			
			List<string> rootable = new List<string>();
			foreach(Transform t in transforms)
				if(t.parent == null)
					rootable.Add(Support.BuildFullName(t, "/"));
			
			rootable.Sort(delegate(string a,string b){ return a.CompareTo(b); });

			foreach(string s in rootable)
			{				
				CommandInterface.Send(s);
			}
		}
	}
	
	void CmdListComponents(CommandParameters __parameters)
	{
		string goName = __parameters.ReadString();
		GameObject go = GameObject.Find(goName);
		
		if(go == null)
		{
			CommandInterface.Send("Could not find GO: " + goName);
			return;
		}
		
		// Asking for typeof(Component) returns every component, Transform included, and each is
		// reported by its full runtime type name.
		Component[] components = go.GetComponents(typeof(Component));
		foreach(Component component in components)
		{
			CommandInterface.Send(component.GetType().ToString());
		}		
	}
	
	
	void CmdTimeScale(CommandParameters __parameters)
	{
		float scale = __parameters.ReadFloat();
		// Scales game time for all time-based updates; 0.1 runs the game at a tenth of normal
		// speed and 0 pauses it.
		Time.timeScale = scale;
	}
	
	void CmdShowLog(CommandParameters __parameters)
	{
		// RegisterLogCallback holds one handler, so each mode replaces the previous one and 'off'
		// passes null to stop forwarding; an unknown word leaves the current handler in place.
		string command = __parameters.ReadString();
		if(command == "off")
		{
			Application.RegisterLogCallback(null);
		}
		else if(command == "normal")
		{
			Application.RegisterLogCallback(OnLog);
		}
		else if(command == "stack")
		{
			Application.RegisterLogCallback(OnLogFull);
		}
		else if(command == "stackerror")
		{
			Application.RegisterLogCallback(OnLogFullError);
		}
		else
		{
			CommandInterface.Send("Unknown logtype: " + command);
		}
	}
	
	/// <summary>
	/// The 'normal' mode sends only the message type and text, e.g. 'Warning: missing asset'.
	/// </summary>
	void OnLog(string condition, string stackTrace, LogType type) 
	{
		CommandInterface.Send(type + ": " + condition);
	}
	
	void OnLogFull(string condition, string stackTrace, LogType type) 
	{
		CommandInterface.Send(type + ": " + condition);
		CommandInterface.Send(stackTrace);
	}

	/// <summary>
	/// The 'stackerror' mode adds a stack trace only for Error and Exception entries; other types
	/// get the one-line form used by OnLog.
	/// </summary>
	void OnLogFullError(string condition, string stackTrace, LogType type) 
	{
		if(type == LogType.Error || type == LogType.Exception)
		{
			CommandInterface.Send(type + ": " + condition);
			CommandInterface.Send(stackTrace);
		}
		else
		{
			CommandInterface.Send(type + ": " + condition);
		}
	}
	
	void CmdDeactivate(CommandParameters __parameters)
	{
		string goName = __parameters.ReadString();
		GameObject go = GameObject.Find(goName);
		
		if(go == null)
		{
			CommandInterface.Send("Could not find GO: " + goName);
			return;
		}
		else
		{
			// Recording the object is what lets CmdActivate find it later, because once
			// SetActive(false) runs GameObject.Find no longer returns it.
			go.SetActive(false);
			
			if(!_deactivatedGOs.Contains(go))
				_deactivatedGOs.Add(go);

			CommandInterface.Send("Deactivated GO: " + goName);
		}
	}
	
	void CmdActivate(CommandParameters __parameters)
	{
		string goName = __parameters.ReadString();
		GameObject go = GameObject.Find(goName);
		
		if(go == null)
		{
			// Fallback for inactive objects: matches either the plain name or the '/'-joined full
			// path, e.g. 'Door' or 'Level/Door'; the loop does not stop at a match, so the last
			// matching entry wins.
			foreach(GameObject go1 in _deactivatedGOs)
			{
				if(go1.name == goName || Support.BuildFullName(go1, "/") == goName)
					go = go1;
			}
		}
		
		if(go == null)
		{
			CommandInterface.Send("Could not find GO: " + goName);
		}
		else
		{
			go.SetActive(true);
			// Removal does nothing when the object was found directly by GameObject.Find and was
			// never in the set.
			_deactivatedGOs.Remove(go);
			
			CommandInterface.Send("Activated GO: " + goName);
		}
	}

	void CmdAssignVariable(CommandParameters __parameters)
	{
		// The first argument must split on '.' into exactly two parts, class then member, so
		// 'Settings.Volume' works but a namespace-qualified name such as 'Game.Settings.Volume' is
		// rejected below.
		string[] varName = __parameters.ReadString().Split('.');
		string varValue = __parameters.ReadString();
		
		if(varName.Length != 2)
		{
			CommandInterface.Send("Syntax error. Try 'set ClassName.StaticVarName true', for example");
			return;
		}
		
		string className = varName[0];
		// Type.GetType with a bare name only searches the calling assembly and mscorlib.
		Type t1 = System.Type.GetType(className);
		
		if(t1 == null)
		{
			CommandInterface.Send("Error: Unable to find class " + className);
			return;
		}
		
		string memberName = varName[1];
		// Only public static members are considered; GetMember can return several entries for one
		// name, and the loop processes each of them.
		MemberInfo[] members = t1.GetMember(memberName, BindingFlags.Static | BindingFlags.Public);
		
		if(members.Length == 0)
		{
			CommandInterface.Send("Error: Unable to find member " + memberName + " on " + className);
			return;
		}
		
		for(int i = 0; i < members.Length; ++i)
		{
			MemberInfo member = members[i];
			// A property is set only if it has a public setter taking a single parameter; any
			// other property is skipped without a message.
			if(member.MemberType == MemberTypes.Property)
			{
				PropertyInfo prop = t1.GetProperty(memberName);

				MethodInfo setter = prop.GetSetMethod();

				if(setter == null)
				{
					continue;
				}

				ParameterInfo[] paramInfos = setter.GetParameters();

				if(paramInfos.Length != 1)
				{
					continue;
				}

				// Only bool, int and string are converted; a failed TryParse or any other type is
				// reported without changing the value, and Invoke gets a null target because the
				// setter is static.
				if(paramInfos[0].ParameterType == typeof(bool))
				{
					bool value;
					if(System.Boolean.TryParse(varValue, out value))
						setter.Invoke(null, new object[]{value});
					else
						CommandInterface.Send("Error: Unable to convert parameter to bool: " + varValue);
				}
				else if(paramInfos[0].ParameterType == typeof(int))
				{
					int value;
					if(System.Int32.TryParse(varValue, out value))
						setter.Invoke(null, new object[]{value});
					else
						CommandInterface.Send("Error: Unable to convert parameter to int: " + varValue);
				}
				else if(paramInfos[0].ParameterType == typeof(string))
				{
					setter.Invoke(null, new object[]{varValue});
				}
				else
				{
					CommandInterface.Send("Error: Unsupported member type: " + paramInfos[0].ParameterType);
				}
			}
			else if(member.MemberType == MemberTypes.Field)
			{
				FieldInfo field = t1.GetField(memberName);

				// Fields follow the same bool, int and string rules as properties and are written
				// with SetValue on a null instance.
				if(field.FieldType == typeof(bool))
				{
					bool value;
					if(System.Boolean.TryParse(varValue, out value))
						field.SetValue(null, value);
					else
						CommandInterface.Send("Error: Unable to convert parameter to bool: " + varValue);
				}
				else if(field.FieldType == typeof(int))
				{
					int value;
					if(System.Int32.TryParse(varValue, out value))
						field.SetValue(null, value);
					else
						CommandInterface.Send("Error: Unable to convert parameter to int: " + varValue);
				}
				else if(field.FieldType == typeof(string))
				{
					field.SetValue(null, varValue);
				}
				else
				{
					CommandInterface.Send("Error: Unsupported member type: " + field.FieldType);
				}
			}
		}
	}

	/// <summary>
	/// Lists what 'setvar' can change on a class: public static properties with a one-argument
	/// public setter and public static fields, each sent as ' Property: Class.Name Type' or '
	/// Field: Class.Name Type'.
	/// </summary>
	void CmdListClassVariables(CommandParameters __parameters)
	{
		string className = __parameters.ReadString();
		Type t1 = System.Type.GetType(className);
		
		if(t1 == null)
		{
			CommandInterface.Send("Error: Unable to find class " + className);
			return;
		}
		
		MemberInfo[] members = t1.GetMembers(BindingFlags.Static | BindingFlags.Public);
		if(members.Length == 0)
		{
			CommandInterface.Send("Error: No valid members on class: " + className);
			return;
		}
		
		for(int i = 0; i < members.Length; ++i)
		{
			MemberInfo member = members[i];
			if(member.MemberType == MemberTypes.Property)
			{
				PropertyInfo prop = t1.GetProperty(member.Name);
				
				MethodInfo setter = prop.GetSetMethod();
				if(setter == null)
					continue;

				ParameterInfo[] paramInfos = setter.GetParameters();
				if(paramInfos.Length != 1)
					continue;
				
				CommandInterface.Send(" Property: " + className + "." + member.Name + " " + paramInfos[0].ParameterType);
			}
			else if(member.MemberType == MemberTypes.Field)
			{
				FieldInfo field = t1.GetField(member.Name);

				CommandInterface.Send(" Field: " + className + "." + member.Name + " " + field.FieldType);
			}
		}
	}
	
	void CmdLoadLevel(CommandParameters __parameters)
	{
		string level = __parameters.ReadString();
		Application.LoadLevel(level);
	}

};
