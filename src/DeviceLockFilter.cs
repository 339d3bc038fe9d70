/*
 * A ScriptableObject holding per-platform flags with inspector notes. Passed returns the value
 * Evaluate produced in OnEnable, and Evaluate returns true without reading any of the flags.
 */
using UnityEngine;

public class DeviceLockFilter : ScriptableObject
{
	[InspectorNote("iOS", "")]
	public bool _iOS;
	[InspectorNote("Android", "")]
	public bool _Android;
	[InspectorNote("Editor", "")]
	public bool _Editor;
	[InspectorNote("General", "")]
	public bool _General;
	[InspectorNote("Windows", "")]
	public bool _Windows;
	public bool EditorPass = true;
	[HideInInspector]
	public bool Passed
	{
		get
		{
			return this.passed;
		}
	}
	private bool passed;
	private void OnEnable()
	{
		this.passed = this.Evaluate();
	}
	private bool Evaluate()
	{
		return true;
	}
}
