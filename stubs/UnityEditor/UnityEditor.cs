// Plain stand-in for UnityEditor, written from this project's calls.
// Only the namespace: src/XMLHelper.cs names it and uses nothing in it.
namespace UnityEditor
{
	internal static class EditorNamespace
	{
	}
}
