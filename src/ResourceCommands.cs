/*
 * Lists engine-held objects of a chosen type, with optional sorting, and reports each one plus a
 * total runtime memory size, or asks Unity to unload unused assets. CmdResources maps the type
 * word to a generic PrintResources call, which gathers objects through FindResources, orders them
 * and sends one line per object. A line gains extra detail when the object's exact type has a
 * printer in _objectInfoPrinters, which the constructor fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourceCommands
{
	/// <summary>
	/// Keyed by exact runtime type, so a subclass of a registered type gets only the plain prefix
	/// line.
	/// </summary>
	Dictionary<Type, Action<string, UnityEngine.Object>> _objectInfoPrinters = 
		new Dictionary<Type, Action<string, UnityEngine.Object>>();
	
	public ResourceCommands()
	{
		CommandInterface.RegisterCommand("resources", 
                                         CmdResources,
                                         "resources [all,texture,rendertexture,audio,material,mesh,animation] [size,name] (Lists all loaded resources, with optional filtering and sort options)");

		CommandInterface.RegisterCommand("resourcesunload", 
                                         CmdUnload,
                                         "resourcesunload (Unloads unused resources)");
		
		_objectInfoPrinters.Add(typeof(UnityEngine.Texture2D), SendTexture2D);
		_objectInfoPrinters.Add(typeof(UnityEngine.RenderTexture), SendRenderTexture);
		_objectInfoPrinters.Add(typeof(UnityEngine.AudioClip), SendAudioClip);
		_objectInfoPrinters.Add(typeof(UnityEngine.Material), SendMaterial);
		_objectInfoPrinters.Add(typeof(UnityEngine.Mesh), SendMesh);
	}
	
    // Find and return all resources of the specified type:
    static List<UnityEngine.Object> FindResources<T>() where T : UnityEngine.Object
    {
        // Find everything of the specified type:
        UnityEngine.Object[] arr = Resources.FindObjectsOfTypeAll(typeof(T));

        // The list is typed as the base Object so every instantiation of PrintResources can sort
        // and print it the same way.
        var col = new List<UnityEngine.Object>();

        for(int i = 0; i < arr.Length; ++i)
            col.Add(arr[i] as T);
		
        // Sort by type and name
        col.Sort(delegate (UnityEngine.Object a, UnityEngine.Object b) 
                 { 
            // Default order groups by short type name, then by object name, e.g. Material 'a'
            // comes before Mesh 'a', which comes before Mesh 'b'.
            int t = a.GetType().Name.CompareTo(b.GetType().Name); 
            if (t == 0)
                return a.name.CompareTo(b.name);
			
            return t;
        });
        return col;
    }

    // Print resource of the specified type:
    void PrintResources<T>(string sortType) where T : UnityEngine.Object
    {
        int sum = 0;
        List<UnityEngine.Object> resources = FindResources<T>();
		
        // 'size' re-sorts ascending by runtime memory size and 'name' by name alone; any other
        // word, including 'none', keeps the type-then-name order.
        if (sortType == "size")
        {
            resources.Sort(
                delegate (UnityEngine.Object a, UnityEngine.Object b) 
				{ 
					return (Profiler.GetRuntimeMemorySize(a)).CompareTo(Profiler.GetRuntimeMemorySize(b)); 
				});
        }
        else if (sortType == "name")
        {
            resources.Sort(
                delegate (UnityEngine.Object a, UnityEngine.Object b) 
                       { 
					return (a.name.CompareTo(b.name)); 
				});
        }
		
        for (int i = 0; i < resources.Count; i++)
        {
            UnityEngine.Object curObj = resources[i];
            // sum totals GetRuntimeMemorySize in bytes across every listed object and is reported
            // after the list.
            sum += Profiler.GetRuntimeMemorySize(curObj);
			
            Action<string, UnityEngine.Object> infoPrinter;
			
            // The prefix is the full type name and the quoted object name, e.g.
            // UnityEngine.Texture2D 'grass'; printers append their details after ': '.
            string prefix = curObj.GetType() + " '" + curObj.name + "'";
			
            if(_objectInfoPrinters.TryGetValue(curObj.GetType(), out infoPrinter))
            {
                infoPrinter(prefix + ": ", curObj);
            }
            else
            {
                CommandInterface.Send(prefix);
            }
        }
        CommandInterface.Send("Resources: " + resources.Count + " Memory: " + sum);
    }

    /// <summary>
    /// Each printer casts to the type it was registered for and appends that type's key figures,
    /// e.g. '256x256 RGBA32' for a texture.
    /// </summary>
    static void SendTexture2D(string __prefix, UnityEngine.Object __obj)
    {
        Texture2D t2d = __obj as Texture2D;
        CommandInterface.Send(__prefix + t2d.width + "x" + t2d.height + " " + t2d.format);
    }

    static void SendRenderTexture(string __prefix, UnityEngine.Object __obj)
    {
        RenderTexture rt2d = __obj as RenderTexture;
        CommandInterface.Send(__prefix + rt2d.width + "x" + rt2d.height + " " + rt2d.format);
    }

    static void SendAudioClip(string __prefix, UnityEngine.Object __obj)
    {
        UnityEngine.AudioClip clip = __obj as AudioClip;
        CommandInterface.Send(__prefix + "Channels: " + clip.channels + " Hz: " + clip.frequency + " Length: " + clip.length);
    }

    static void SendMaterial(string __prefix, UnityEngine.Object __obj)
    {
        UnityEngine.Material mat = __obj as Material;
        CommandInterface.Send(__prefix + "Shader: " + mat.shader.name);
    }

    static void SendMesh(string __prefix, UnityEngine.Object __obj)
    {
        UnityEngine.Mesh mesh = __obj as Mesh;
        CommandInterface.Send(__prefix + "Verts: " + mesh.vertexCount + " Submeshes: " + mesh.subMeshCount);
    }

    void CmdResources(CommandParameters __parameters)
    {
        // With no arguments this behaves like 'resources all' with the default order.
        if(__parameters.Unread == 0)
        {
            PrintResources<UnityEngine.Object>("none");
            return;
        }

        string type = __parameters.ReadString();

        string sortType = "none";
        // The sort word is optional; when it is absent, 'none' keeps the default order.
        if(__parameters.Unread > 0)
        {
            sortType = __parameters.ReadString();
        }


        // AnimationClip has no registered printer, so animations print only their prefix line.
        if(type == "all")
            PrintResources<UnityEngine.Object>(sortType);
        else if(type == "texture")
            PrintResources<UnityEngine.Texture2D>(sortType);
        else if(type == "rendertexture")
            PrintResources<UnityEngine.RenderTexture>(sortType);
        else if(type == "audio")
            PrintResources<UnityEngine.AudioClip>(sortType);
        else if(type == "material")
            PrintResources<UnityEngine.Material>(sortType);
        else if(type == "mesh")
            PrintResources<UnityEngine.Mesh>(sortType);
        else if(type == "animation")
            PrintResources<UnityEngine.AnimationClip>(sortType);
        else
        {
            CommandInterface.Send("Unknown type: " + type);
        }
    }

    void CmdUnload(CommandParameters __parameters)
    {
        // Unity frees assets that nothing references; the call starts that work and returns
        // without waiting for it.
        Resources.UnloadUnusedAssets();
    }

};
