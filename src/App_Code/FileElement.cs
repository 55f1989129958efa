/*
 * Copies one server DataRecord into read-only properties. Type is "Folder" when Behavior has the
 * eContainer bit and "File" otherwise, so a Behavior of 1 gives "Folder" and 0 gives "File".
 */
using System;

using BRADETO.Titan.Interop;

// One file or folder, as the server's DataRecord describes it.
public class FileElement
{
    public FileElement(DataRecord record)
    {
        Name = (string)record["Name"];
        Modified = (DateTime)record["Modified"];
        Size = (long)record["Size"];
        Behavior = (int)record["Behavior"];
        Type = (Behavior & (int)BehaviorFlags.eContainer) == (int)BehaviorFlags.eContainer ? "Folder" : "File";
    }

    public string Name { get; private set; }
    public string Type { get; private set; }
    public DateTime Modified { get; private set; }
    public long Size { get; private set; }
    public int Behavior { get; private set; }
}
