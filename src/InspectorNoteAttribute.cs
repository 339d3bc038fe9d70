using UnityEngine;

/// <summary>
/// Marks a field in the inspector with a header and a note.
/// </summary>
public class InspectorNoteAttribute : PropertyAttribute
{
	public readonly string header;
	public readonly string text;

	public InspectorNoteAttribute(string header, string text)
	{
		this.header = header;
		this.text = text;
	}
}
