using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Fills the public fields a scene would hold and the builder left unset: strings empty, arrays
/// and curves empty, materials and shaders new, and each object reference (hidden ones stay
/// empty, as in a scene) a new child GameObject named after the field that holds the wanted
/// component, itself filled the same way, two levels deep.
/// </summary>
public static class Wiring {

	public static T Make<T> (string name, Transform parent = null) where T : Component {
		GameObject go = new GameObject (name);
		if (parent != null) go.transform.parent = parent;
		T c = go.AddComponent<T> ();
		Fill (c);
		return c;
	}

	public static void Fill (Component c) {
		Fill (c, 2);
	}

	static void Fill (Component c, int depth) {
		foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			if (f.IsInitOnly || f.IsLiteral) continue;
			object value = f.GetValue (c);
			Type t = f.FieldType;
			if (value is UnityEngine.Object u ? u != null : value != null) continue;
			if (t == typeof (string)) f.SetValue (c, string.Empty);
			else if (t.IsArray) f.SetValue (c, Array.CreateInstance (t.GetElementType (), 0));
			else if (t == typeof (AnimationCurve)) f.SetValue (c, new AnimationCurve ());
			else if (t == typeof (Material) || t == typeof (Shader)) f.SetValue (c, Activator.CreateInstance (t));
			else if (depth > 0 && !f.IsDefined (typeof (HideInInspector)) && (t == typeof (GameObject) || typeof (Component).IsAssignableFrom (t))) {
				GameObject go = new GameObject (f.Name);
				go.transform.parent = c.transform;
				if (t == typeof (GameObject)) f.SetValue (c, go);
				else if (t == typeof (Transform)) f.SetValue (c, go.transform);
				else if (!t.IsAbstract) {
					Component added = go.AddComponent (t == typeof (Collider) ? typeof (BoxCollider) : t);
					f.SetValue (c, added);
					Fill (added, depth - 1);
				}
			}
		}
	}
}
