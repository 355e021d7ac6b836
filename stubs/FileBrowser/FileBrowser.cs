// Stand-in for the file browser plugin (Unity asset, system file dialogs): a dialog answers with
// the path(s) the start program gave through SetNextAnswer (its `file PATH` command), or cancelled
// when none was given. The answer is consumed by the next dialog and comes back on the next frame,
// as the real dialog answers after it closes, with full paths, as a system dialog gives them.
using System;
using System.IO;
using UnityEngine;

public static class FileBrowser
{
    private static string[] _nextAnswer;

    /// <summary>Sets what the next dialog answers; null or no paths make it answer cancelled.</summary>
    public static void SetNextAnswer(params string[] paths)
    {
        _nextAnswer = paths != null && paths.Length > 0 ? paths : null;
    }

    public static void OpenFilePanel(string title, string initialPath, string[] extensions, string okText,
        Action<bool, string> onSelected)
    {
        Answer(paths => onSelected(paths == null, paths?[0]));
    }

    public static void OpenFolderPanel(string title, string initialPath, string okText, Action<bool, string> onSelected)
    {
        Answer(paths => onSelected(paths == null, paths?[0]));
    }

    public static void OpenMultipleFilesPanel(string title, string initialPath, string[] extensions, string okText,
        Action<bool, string[]> onSelected)
    {
        Answer(paths => onSelected(paths == null, paths));
    }

    private static void Answer(Action<string[]> reply)
    {
        var paths = _nextAnswer;
        _nextAnswer = null;
        Debug.Log(paths == null ? "FileBrowser: cancelled" : "FileBrowser: " + string.Join(", ", paths));
        FrameLoop.Post(() => reply(paths == null ? null : Array.ConvertAll(paths, Path.GetFullPath)));
    }
}
