/*
 * PGBehaviour is a MonoBehaviour base that looks up its Transform, Renderer and MeshFilter once in
 * Awake and exposes transform-style properties over those cached references. Most of the
 * properties read and write the cached Transform directly. localPosition is the exception: it
 * holds a copy taken in Awake. A subclass that overrides Awake has to call base.Awake, or the
 * cached fields stay null and the pass-through properties throw NullReferenceException.
 */
using System;
using UnityEngine;

namespace MelleTra {
public class PGBehaviour : MonoBehaviour {
    /// <summary>
    /// Each of these is assigned only in Awake.
    /// </summary>
    private Transform _transform;
    private Renderer _renderer;
    private Vector3 _Position;
    private Vector3 _localPosition;

    private MeshFilter _meshFilter;

    /// <summary>
    /// Returns the Transform cached in Awake rather than Component.transform, so it is null until
    /// Awake has run.
    /// </summary>
    public Transform transform {
        get {
            return _transform;
        }
        private set {
            _transform = value;
        }
    }

    /// <summary>
    /// The new modifier hides the inherited renderer member. The value is null when the GameObject
    /// has no Renderer component.
    /// </summary>
    public new Renderer renderer {
        get {
            return _renderer;
        }
        private set {
            _renderer = value;
        }
    }

    public Vector3 position {
        get {
            return transform.position;
        }
        set {
            transform.position = value;
        }
    }

    /// <summary>
    /// Reads and writes only the copy taken in Awake. Setting it does not move the object, and
    /// getting it does not reflect later moves.
    /// </summary>
    public Vector3 localPosition {
        get {
            return _localPosition;
        }
        set {
            _localPosition = value;
        }
    }

    public Vector3 eulerAngles {
        get {
            return transform.eulerAngles;
        }
        set {
            transform.eulerAngles = value;
        }
    }

    public Vector3 localEulerAngles {
        get {
            return transform.localEulerAngles;
        }
        set {
            transform.localEulerAngles = value;
        }
    }

    public Quaternion rotation {
        get {
            return transform.rotation;
        }
        set {
            transform.rotation = value;
        }
    }

    public Quaternion localRotation {
        get {
            return transform.localRotation;
        }
        set {
            transform.localRotation = value;
        }
    }

    public Mesh mesh {
        get {
            if (_meshFilter != null) {
                // Unity's MeshFilter.mesh returns an instance mesh unique to this object, so edits
                // to it do not touch the shared asset.
                return _meshFilter.mesh;
            } else {
                return null;
            }
        }

        // Assigning a mesh requires a MeshFilter and throws if there is none. Reading the mesh
        // instead returns null in that case.
        set {
            if (_meshFilter != null) {
                _meshFilter.mesh = value;
            } else {
                // object has no mesh
                throw new InvalidOperationException("MeshFilter is null");
            }
        }
    }

    protected virtual void Awake() {
        _meshFilter = GetComponent<MeshFilter>();

        // Every GameObject has a Transform, so this lookup always succeeds, and the two position
        // snapshots below can read it safely.
        _transform      = GetComponent<Transform>();
        _localPosition  = _transform.localPosition;
        _Position       = _transform.position;

        _renderer = GetComponent<Renderer>();
    }
}
}
