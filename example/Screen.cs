// What a player does to the screen: find an object by its path, click it, type into it, and read
// it back as text. The example's commands and the tests both go through here.
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Screen
{
    /// <summary>The active object at a path of names; NAME[i] picks the i-th active child of that name.</summary>
    public static GameObject Find(string path)
    {
        Transform current = null;
        foreach (string part in path.Split('/'))
        {
            string name = part;
            int index = 0;
            int bracket = part.IndexOf('[');
            if (bracket > 0)
            {
                name = part.Substring(0, bracket);
                index = int.Parse(part.Substring(bracket + 1).TrimEnd(']'));
            }
            var candidates = current == null
                ? Host.AllLive<Transform>().Where(t => t.parent == null)
                : current.Cast<Transform>();
            current = candidates.Where(t => t.name == name && t.gameObject.activeInHierarchy).Skip(index).FirstOrDefault();
            if (current == null) return null;
        }
        return current.gameObject;
    }

    /// <summary>Clicks the button (if it is interactable) or the pointer-click entries at the path.</summary>
    public static bool Click(string path)
    {
        GameObject go = Find(path);
        if (go == null) { Console.WriteLine("no active object at " + path); return false; }
        Button button = go.GetComponent<Button>();
        if (button != null)
        {
            if (button.interactable && button.enabled) button.onClick.Invoke();
            return button.interactable;
        }
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (trigger == null) { Console.WriteLine(path + " is not clickable"); return false; }
        foreach (EventTrigger.Entry entry in trigger.triggers.Where(e => e.eventID == EventTriggerType.PointerClick).ToList())
            entry.callback.Invoke(new BaseEventData());
        return true;
    }

    public static void Type(string path, string text)
    {
        TMP_InputField field = Find(path)?.GetComponent<TMP_InputField>();
        if (field == null) Console.WriteLine("no input field at " + path);
        else field.text = text;
    }

    /// <summary>The active objects below the path (all roots when null) as an indented tree.</summary>
    public static string Show(string path = null)
    {
        var text = new StringBuilder();
        if (path == null)
            foreach (Transform root in Host.AllLive<Transform>().Where(t => t.parent == null && t.gameObject.activeInHierarchy)) Write(root, 0, text);
        else if (Find(path) is GameObject go) Write(go.transform, 0, text);
        return text.ToString();
    }

    static void Write(Transform t, int depth, StringBuilder text)
    {
        text.Append(new string(' ', depth * 2)).Append(t.name);
        if (t.GetComponent<TMP_Text>() is TMP_Text tmp) text.Append(" \"").Append(tmp.text).Append('"');
        if (t.GetComponent<Text>() is Text uiText) text.Append(" \"").Append(uiText.text).Append('"');
        if (t.GetComponent<TMP_InputField>() is TMP_InputField input) text.Append(" [").Append(input.text).Append(']');
        if (t.GetComponent<Image>() is Image image) text.Append(" image=").Append(image.sprite?.name ?? "none").Append(' ').Append(image.color);
        if (t.GetComponent<Button>() is Button button) text.Append(button.interactable ? " (button)" : " (button, locked)");
        text.AppendLine();
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Write(child, depth + 1, text);
    }
}
