using System;
using UnityEngine;

/// <summary>
/// Simple class for handling squared limits & co.
/// </summary>
class BoundingSphere : MonoBehaviour
{
    /// <summary>
    /// Only the centre follows BoundingRoot; the radius changes only when Refresh or Awake runs.
    /// </summary>
    public bool RefreshOnUpdate;
    public bool RefreshOnFixedUpdate;
    public Transform BoundingRoot;
    [SerializeField]private float _scale = 1f;
    private float _realRadius;
    private float _sqrRadius;
    private float _radius;
    private Vector3 _center;
    private Transform _transform;

    /// <summary>
    /// Gets or sets the bounding sphere's center!
    /// </summary>
    /// <value>The center.</value>
    public Vector3 center
    {
        get { return _center; }
        set { _center = value; }
    }

    /// <summary>
    /// Gets the sqr radius
    /// </summary>
    /// <value>The sqr radius.</value>
    public float sqrRadius
    {
        get { return _sqrRadius; }
    }

    /// <summary>
    /// Gets or sets the radius
    /// </summary>
    /// <value>The radius.</value>
    public float Radius
    {
        get { return _radius; }
        set
        {
            _radius = value;
            // Keeps sqrRadius in step with Radius, so the squared value is never recomputed on
            // reads.
            _sqrRadius = value * value;
        }
    }

    /// <summary>
    /// Multiplier of radius
    /// </summary>
    /// <value>The scale.</value>
    public float Scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    /// <summary>
    /// Awake, calls <see cref="Refresh"/> and caches transform
    /// </summary>
    private void Awake()
    {
        _transform = transform;
        // If no root is assigned, this object's own transform and renderers are used.
        if (BoundingRoot == null)
        {
            BoundingRoot = _transform;
        }

        Refresh();
        // Radius is rebuilt from _realRadius times Scale, so a Scale set in the inspector applies
        // from the first frame.
        ScaleChanged();
    }

    /// <summary>
    /// Update, refreshes position if required
    /// </summary>
    private void Update()
    {
        if (RefreshOnUpdate)
        {
            RefreshCenter();
        }
    }

    /// <summary>
    /// FixedUpdate, refreshes position if required
    /// </summary>
    private void FixedUpdate()
    {
        if (RefreshOnFixedUpdate)
        {
            RefreshCenter();
        }
    }

    /// <summary>
    /// Refreshes the center position of sphere
    /// </summary>
    public void RefreshCenter()
    {
        // This uses the root's pivot, not the renderer bounds centre, so the centre can jump away
        // from the value Refresh computed.
        _center = BoundingRoot.position;
    }

    /// <summary>
    /// Refreshes the sphere
    /// </summary>
    public void Refresh()
    {
        SetBounds(GetBounds());
    }

    /// <summary>
    /// Gets the bounds from child Renderer(s)
    /// </summary>
    /// <returns>The bounds.</returns>
    private Bounds GetBounds()
    {
        if (BoundingRoot == null)
        {
            BoundingRoot = transform;
        }

        var renderer = BoundingRoot.GetComponent<Renderer>();
        // A renderer on the root wins outright, and children are then ignored.
        if (renderer != null)
        {
            return renderer.bounds;
        }

        var hasRenderer = false;
        var bounds = new Bounds(Vector3.zero, Vector3.zero);
        foreach (Transform child in BoundingRoot)
        {
            renderer = child.GetComponent<Renderer>();
            if (renderer == null)
            {
                continue;
            }

            // The first child renderer seeds the box, so the zero-size box at the world origin is
            // never encapsulated and cannot drag the bounds toward (0,0,0). With no renderer at
            // all, the result is zero bounds and a radius of 0.
            if (!hasRenderer)
            {
                bounds = renderer.bounds;
                hasRenderer = true;
            }
            else
            {
                bounds.Encapsulate(renderer.bounds);
            }
        }

        return bounds;
    }

    /// <summary>
    /// Sets the bounds.
    /// </summary>
    /// <param name="b">The Bounds</param>
    private void SetBounds(Bounds b)
    {
        _center = b.center;
        // The half-diagonal of the box, so the sphere encloses all of it. For example, extents
        // (1,2,2) give a radius of 3.
        _realRadius = b.extents.magnitude;
        ScaleChanged();
    }

    /// <summary>
    /// Updates the Radius of this sphere
    /// </summary>
    private void ScaleChanged()
    {
        // Setting Scale alone does not call this, so Radius keeps its old value until the next
        // Refresh. For example, a real radius of 3 with scale 1.5 gives 4.5.
        Radius = _realRadius * Scale;
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>The hash code.</returns>
    public override int GetHashCode()
    {
        // Built from the same centre and radius that Equals compares, so equal spheres hash
        // equally.
        return center.GetHashCode() ^ (Radius.GetHashCode() << 2);
    }

    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="BoundingSphere"/>.
    /// </summary>
    /// <param name="other">The <see cref="object"/> to compare with the current <see cref="BoundingSphere"/>.</param>
    /// <returns><c>true</c> if the specified <see cref="object"/> is equal to the current
    /// <see cref="BoundingSphere"/>; otherwise, <c>false</c>.</returns>
    public override bool Equals(object other)
    {
        if (!(other is BoundingSphere))
        {
            return false;
        }

        var b = (BoundingSphere)other;
        return center.Equals(b.center) && Radius.Equals(b.Radius);
    }

    /// <summary>
    /// Determines whether the specified sphere is intersects this instance.
    /// </summary>
    /// <returns><c>true</c> if the specified sphere intersects this sphere; otherwise, <c>false</c>.</returns>
    /// <param name="sphere">Sphere.</param>
    public bool Intersects(BoundingSphere sphere)
    {
        // Compares squared distances to avoid a square root. For example, radii 1 and 2 give 1 + 4
        // + 4 = 9.
        var r2 = sqrRadius + sphere.sqrRadius + 2 * Radius * sphere.Radius; // Formula: (r1 + r2)^2
        var diffX = sphere.center.x - center.x;
        var diffY = sphere.center.y - center.y;
        var diffZ = sphere.center.z - center.z;
        // Spheres that just touch count as intersecting.
        return diffX * diffX + diffY * diffY + diffZ * diffZ <= r2;
    }

    /// <summary>
    /// For Debug purposes
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        return String.Format("[{0}, r: {1}]]", center, Radius);
    }

    /// <summary>
    /// Equals
    /// </summary>
    /// <param name="lhs">the left sphere</param>
    /// <param name="rhs">the roght sphere</param>
    /// <returns>true if and only if equal on both points</returns>
    public static bool operator==(BoundingSphere lhs, BoundingSphere rhs)
    {
        if ((UnityEngine.Object)lhs == null || (UnityEngine.Object)rhs == null)
        {
            return (UnityEngine.Object)lhs == (UnityEngine.Object)rhs;
        }

        return lhs.center == rhs.center && lhs.Radius == rhs.Radius;
    }

    /// <summary>
    /// Not Equals
    /// </summary>
    /// <param name="lhs">the left sphere</param>
    /// <param name="rhs">the roght sphere</param>
    /// <returns>true if and only if not equal on both points</returns>
    public static bool operator!=(BoundingSphere lhs, BoundingSphere rhs)
    {
        return !(lhs == rhs);
    }
}
