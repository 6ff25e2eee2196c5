// The example: a console program that plays Unity's part for the script. It builds a small scene with the
// script's components, then runs one frame of one second for each line of standard input: the keys named
// on the line (D, P, S) are held, and a line that is a GUI button's label (Init, Write) clicks it.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

var btn = Ui("Btn", Ui("Panel", Ui("Canvas", null)));
btn.AddComponent<Button>();
Ui("Text", btn).AddComponent<Text>().text = "OK";
var debug = new GameObject("NutDebug");
debug.AddComponent<NutUGUIDebug>();
debug.AddComponent<gm_keydown_Action>();

Time.deltaTime = 1f;
string line;
while ((line = Console.ReadLine()) != null)
{
    GUI.clicked = line.Trim();
    Input.held.Clear();
    foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
    {
        if (Enum.TryParse(word, out KeyCode key))
        {
            Input.held.Add(key);
        }
    }

    foreach (var method in new[] { "Update", "OnGUI" })
    {
        foreach (var component in debug.GetComponents<MonoBehaviour>())
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
        }
    }
}

static GameObject Ui(string name, GameObject parent)
{
    var gameObject = new GameObject(name);
    gameObject.AddComponent<RectTransform>().parent = parent?.transform;
    return gameObject;
}
