// TEMPORARY skeleton so that the other parts compile while the object model is written. Owner: object model helper; deleted when done.
namespace UnityEngine
{
	public class Object { public string name; }
	public class Component : Object { public GameObject gameObject; public Transform transform; public T GetComponent<T>() { return default(T); } }
	public class Behaviour : Component { public bool enabled; }
	public class MonoBehaviour : Behaviour { }
	public class ScriptableObject : Object { }
	public sealed class GameObject : Object { public Transform transform; public T GetComponent<T>() { return default(T); } public T AddComponent<T>() where T : Component { return default(T); } }
	public class Transform : Component { public Vector3 position; public Vector3 localPosition; public Quaternion rotation; public Vector3 localScale; }
	public class YieldInstruction { }
}
