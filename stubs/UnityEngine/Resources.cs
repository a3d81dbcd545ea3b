// Plain stand-in for UnityEngine, written from this project's calls.
// Resources.Load: no asset files here, so an asset type gives a blank placeholder named after the path.
using System;

namespace UnityEngine
{
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			Type t = typeof(T);
			Object asset = null;
			if (t.IsAssignableFrom(typeof(Texture2D)))
			{
				asset = new Texture2D(1, 1);
			}
			else if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			{
				asset = (Object)Activator.CreateInstance(t);
			}
			if (asset != null)
			{
				asset.name = path.Substring(path.LastIndexOf('/') + 1);
			}
			return (T)asset;
		}
	}
}
