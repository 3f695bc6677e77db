/*
 * Registers console commands with CommandInterface that build, inspect and act on a list of scene
 * GameObjects kept in _selection. The select commands filter the current selection by exact name,
 * name prefix or component, falling back to every active object in the scene when nothing is
 * selected, and then replace the selection with the result. Listing, destroy, activate, deactivate
 * and shader commands work on _selection only, so with an empty selection they affect nothing.
 * Filters narrow step by step, while selectchildren widens the selection with descendants.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object=UnityEngine.Object;

public class SelectionCommands
{
    /// <summary>
    /// Current selection. An empty list means nothing is selected, which GetSelection treats as the
    /// whole scene. SetSelection replaces the reference with the filter's new list.
    /// </summary>
    private List<GameObject> _selection = new List<GameObject>();

    public SelectionCommands()
    {
        // Registration runs in the constructor, so the commands are available once an instance
        // exists. Each call pairs the typed name with its handler and the help text.
        CommandInterface.RegisterCommand("selection",           CmdSelection,               "selection (Lists all gameobjects in current selection)");
        CommandInterface.RegisterCommand("selectclear",         CmdSelectClear,             "selectclear (Clears current selection)");
        CommandInterface.RegisterCommand("selectname",          CmdSelectByName,            "selectname name (Selects all gameobjects named 'name')");
        CommandInterface.RegisterCommand("selectnamestart",     CmdSelectByNameStart,       "selectnamestart name (Selects all gameobjects whose name starts with 'name')");
        CommandInterface.RegisterCommand("selectcomponent",     CmdSelectByComponent,       "selectcomponent component (Selects all gameobjects with 'component' attached)");
        CommandInterface.RegisterCommand("selectiondestroy",    CmdSelectionDestroy,        "selectiondestroy (Destroys all gameobjects in current selection)");
        CommandInterface.RegisterCommand("selectionactivate",   CmdSelectionActivate,       "selectionactivate (Activates selected objects)");
        CommandInterface.RegisterCommand("selectiondeactivate", CmdSelectionDeactivate,     "selectiondeactivate (Deactivates selected objects)");
        CommandInterface.RegisterCommand("selectchildren",      CmdSelectChildren,          "selectchildren (Selects children of current selection, recursively)");
        CommandInterface.RegisterCommand("selectsetshader",     CmdSetShader,               "selectsetshader shadername (Assigns shader with 'shadername' to all materials found in selection");
    }

    // Selects current selection, or if no selection - in whole scene
    private List<GameObject> GetSelection()
    {
        // Because filters start from this, they chain: if selectname Enemy leaves 3 objects,
        // selectnamestart En then searches only those 3, not the scene.
        if (_selection.Count == 0)
            return FindAllGameObjects();
        return _selection;
    }

    // Select all gameobjects in scene
    private List<GameObject> FindAllGameObjects()
    {
        List<GameObject> selection = new List<GameObject>();
        // FindObjectsOfType skips inactive objects. Every GameObject has a Transform, so this
        // yields one entry per active GameObject.
        Object[] rootTransforms = Object.FindObjectsOfType(typeof(Transform));
        foreach (var t in rootTransforms)
        {
            Transform transform = t as Transform;
            if (transform != null)
                selection.Add(transform.gameObject);
        }
        return selection;
    }

    // Selects all gameobjects with given name
    private List<GameObject> FilterByName(string __name)
    {
        List<GameObject> selection = new List<GameObject>();
        List<GameObject> allPossible = GetSelection();
        foreach (GameObject go in allPossible)
            if (go.name == __name)
                selection.Add(go);
        return selection;
    }

    // Selects all gameobjects whose name starts with given prefix
    private List<GameObject> FilterByNameStart(string __name)
    {
        List<GameObject> selection = new List<GameObject>();
        List<GameObject> allPossible = GetSelection();
        foreach (GameObject go in allPossible)
            if (go.name.StartsWith(__name))
                selection.Add(go);
        return selection;
    }

    // Selects all gameobjects with given component attached
    private List<GameObject> FilterByComponent(string __component)
    {
        List<GameObject> selection = new List<GameObject>();
        List<GameObject> allPossible = GetSelection();
        foreach (GameObject go in allPossible)
            if (go.GetComponent(__component) != null)
                selection.Add(go);
        return selection;
    }

    private void SetSelection(List<GameObject> __selection)
    {
        // Stores the list passed in and reports its size, so a filter that matches nothing leaves
        // an empty selection and reports "Selected: 0".
        _selection = __selection;
        CommandInterface.Send("Selected: " + _selection.Count);
    }

    private void ClearSelection()
    {
        _selection.Clear();
        CommandInterface.Send("Cleared selection");
    }

    private void CmdSelection(CommandParameters __parameters)
    {
        List<string> names = new List<string>();
        foreach (GameObject go in _selection)
            names.Add(Support.BuildFullName(go, "/"));

        // Only the printed names are sorted; the order of _selection itself is unchanged.
        names.Sort(delegate(string a, string b) {return a.CompareTo(b);});
        foreach (string s in names)
            CommandInterface.Send(s);
        CommandInterface.Send("Total: " + names.Count);
    }

    private void CmdSelectClear(CommandParameters __parameters)
    {
        ClearSelection();
    }

    private void CmdSelectByName(CommandParameters __parameters)
    {
        string name = __parameters.ReadString();
        List<GameObject> filteredSelection = FilterByName(name);
        SetSelection(filteredSelection);
    }

    private void CmdSelectByNameStart(CommandParameters __parameters)
    {
        string name = __parameters.ReadString();
        List<GameObject> filteredSelection = FilterByNameStart(name);
        SetSelection(filteredSelection);
    }

    private void CmdSelectByComponent(CommandParameters __parameters)
    {
        string componentName = __parameters.ReadString();
        List<GameObject> filteredSelection = FilterByComponent(componentName);
        SetSelection(filteredSelection);
    }

    private void CmdSelectionDestroy(CommandParameters __parameters)
    {
        // Object.Destroy defers the actual destruction until the end of the frame. The count is
        // read before ClearSelection so the message reports how many were queued. Clearing
        // afterwards keeps destroyed objects from lingering in the list.
        foreach (GameObject go in _selection)
            Object.Destroy(go);
        CommandInterface.Send("Destroyed " + _selection.Count + " gameobjects");
        ClearSelection();
    }

    private void CmdSelectionActivate(CommandParameters __parameters)
    {
        foreach (GameObject go in _selection)
            go.SetActive(true);
        CommandInterface.Send("Activated " + _selection.Count + " gameobjects");
    }

    private void CmdSelectionDeactivate(CommandParameters __parameters)
    {
        foreach (GameObject go in _selection)
            go.SetActive(false);
        CommandInterface.Send("Deactivated " + _selection.Count + " gameobjects");
    }

    private void CmdSelectChildren(CommandParameters __parameters)
    {
        // A set keeps each object once. For example, A with child B and grandchild C gives {A, B,
        // C}, and selecting B as well still yields 3.
        var goSet = new HashSet<GameObject>();
        foreach (GameObject go in _selection)
            goSet.Add(go);

        foreach (GameObject go in _selection)
        {
            // Includes the object's own Transform. With no argument, GetComponentsInChildren skips
            // inactive children.
            Transform[] childrenTransforms = go.GetComponentsInChildren<Transform>();
            foreach (Transform child in childrenTransforms)
            {
                if (goSet.Contains(child.gameObject))
                    continue;
                goSet.Add(child.gameObject);
            }
        }
        
        // HashSet iteration order is not defined, so the new selection's order may differ from the
        // old one.
        List<GameObject> newGOList = new List<GameObject>();
        foreach (GameObject go in goSet)
            newGOList.Add(go);
        SetSelection(newGOList);
    }

    private void CmdSetShader(CommandParameters __parameters)
    {
        string shaderName = __parameters.ReadString();
        // Shader.Find returns null when no shader by that name is available, hence the early
        // return before any material is touched.
        Shader shader = Shader.Find(shaderName);
        if (shader == null)
        {
            CommandInterface.Send("Could not find shader (" + shaderName + "). Make sure it is in Resources or referenced by a built asset in a player.");
            return;
        }
        CommandInterface.Send("Found shader: '" + shaderName + "'");

        var materials = new HashSet<Material>();
        int renderers = 0;
        foreach (GameObject go in _selection)
        {
            // Only the object's own Renderer is checked, not its children's. Run selectchildren
            // first to reach nested renderers.
            Renderer r = go.GetComponent<Renderer>();
            if (r == null)
                continue;
            renderers++;
            // sharedMaterials are the material assets themselves, so changing their shader affects
            // every renderer that uses them, selected or not.
            Material[] materialsArray = r.sharedMaterials;
            for (int i=0; i<materialsArray.Length; i++)
            {
                // Null slots are skipped. The set means a material shared by two selected
                // renderers counts both renderers but is changed and reported once.
                if (materialsArray[i] == null || materials.Contains(materialsArray[i]))
                    continue;
                materials.Add(materialsArray[i]);
            }
        }
        CommandInterface.Send("Found " + renderers + " renderers");
        foreach (Material m in materials)
        {
            m.shader = shader;
            CommandInterface.Send("Changing shader for material '" + m.name + "'");
        }
    }
}
