/*
 * Builds a point octree. OctObject pairs a position with a payload, OctList groups nearby objects
 * into one cluster, Bounds2 keeps a box's min, max, extents and center alongside a Unity Bounds,
 * and Octleaf is a node. A node stores clusters until their number passes maxCount, then splits
 * into eight equal children and moves every object into them, and later adds go straight to a
 * child. Query collects objects from clusters whose center lies in a box, and Prune drops empty
 * branches bottom-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class OctObject<T>
        {
            public readonly T Object;
            public readonly Vector3 Point;

            public OctObject(Vector3 point, T obj)
            {
                Object = obj;
                Point = point;
            }
        }

        internal class OctList<T>
        {
            public Vector3 Center;
            public readonly BestList<OctObject<T>> Items = new BestList<OctObject<T>>();

            public OctList(OctObject<T> obj)
            {
                Add(obj);
                // Center stays at the first object's point; Add leaves it unchanged, so Octleaf
                // measures cluster distance against that first point.
                Center = obj.Point;
            }

            public void Add(OctObject<T> obj)
            {
                Items.Add(obj);
            }

            private Vector3 GetCenter()
            {
                var res = Vector3.zero;
                foreach (var item in Items)
                {
                    res += item.Point;
                }

                return res/Items.Count;
            }

            public void CopyTo(BestList<OctObject<T>> list)
            {
                list.AddRange(Items);
            }
        }

        internal struct Bounds2
        {
            public Vector3 min;
            public Vector3 max;
            public Vector3 extents;
            public Vector3 center;
            public Bounds bounds;
            // visible for debugging only
            public Bounds2(Vector3 center, Vector3 size)
            {
                // All cached fields are derived from center and size; for center (0,0,0) and size
                // (2,4,6), extents is (1,2,3), min (-1,-2,-3) and max (1,2,3).
                bounds = new Bounds(center, size);
                this.center = center;
                extents = size*0.5f;
                min = center - extents;
                max = center + extents;
            }

            public bool Intersects(Bounds2 bounds)
            {
                return this.bounds.Intersects(bounds.bounds);
            }

            public bool Contains(Vector3 v)
            {
                return bounds.Contains(v);
            }

            /// <summary>
            /// Grows the box to hold both corners of the other box, one corner at a time.
            /// </summary>
            public void Encapsulate(Bounds2 bounds)
            {
                Encapsulate(bounds.center - bounds.extents);
                Encapsulate(bounds.center + bounds.extents);
            }

            public void Encapsulate(Vector3 point)
            {
                // Example: min (-1,-1,-1), max (1,1,1) and point (3,0,0) give max (3,1,1), extents
                // (2,1,1) and center (1,0,0).
                SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
            }

            public void SetMinMax(Vector3 min, Vector3 max)
            {
                this.min = min;
                this.max = max;
                extents = (max - min)*0.5f;
                center = min + extents;
                // The Unity Bounds is rebuilt from the new values so Intersects and Contains,
                // which use it, stay in step with min and max.
                bounds = new Bounds(center, extents*2);
            }

            public void SetCenter(Vector3 center)
            {
                this.center = center;
                min = center - extents;
                max = center + extents;
                bounds.center = center;
            }

            public void SetCenterSize(Vector3 center, Vector3 size)
            {
                this.center = center;
                extents = size*0.5f;
                min = center - extents;
                max = center + extents;
                bounds.center = center;
                bounds.size = size;
            }

            public static Bounds2 FromMinMax(Vector3 min, Vector3 max)
            {
                var bounds = new Bounds2();
                bounds.SetMinMax(min, max);
                return bounds;
            }

            public override string ToString()
            {
                return string.Format("Center: {0}, Extents: {1}", center, extents);
            }
        }

        internal class Octleaf<T>
        {
            private BestList<OctList<T>> _objs = new BestList<OctList<T>>();
            private BestList<Octleaf<T>> _leaves;
            private Bounds2 _bounds;
            private bool _hasLeaves;
            private int _maxCount;
            /// <summary>
            /// Counts every object added through this node, including those passed on to children,
            /// so it stays above zero after a split.
            /// </summary>
            public int _objCount;
            /// <summary>
            /// The squared distance lets clustering compare without taking a square root.
            /// </summary>
            private float _minDistanceSqr;
            private float _minDistance;

            public Octleaf(
                Bounds2 bounds,
                int maxCount,
                float minDistance,
                BestList<Octleaf<T>> leaves)
            {
                _bounds = bounds;
                _maxCount = maxCount;
                _minDistance = minDistance;
                _minDistanceSqr = minDistance*minDistance;
                _leaves = leaves;
            }

            public Octleaf(
                Bounds2 bounds,
                int maxCount,
                float minDistance
                )
                : this(bounds, maxCount, minDistance, new BestList<Octleaf<T>>())
            {
            }

            public Bounds2 Bounds
            {
                get { return _bounds; }
            }

            public void Add(Vector3 point, T data)
            {
                Add(new OctObject<T>(point, data));
            }

            public void Add(OctObject<T> obj)
            {
                _objCount++;
                if (_hasLeaves)
                {
                    // After a split, the object goes to the first child in Fill order whose bounds
                    // contain its point; Unity's Contains includes the faces, so a point on a
                    // shared face goes to the lower-index child.
                    for (var i = 0; i < _leaves.size; i++)
                    {
                        var leaf = _leaves.buffer[i];
                        if (leaf._bounds.Contains(obj.Point))
                        {
                            leaf.Add(obj);
                            break;
                        }
                    }
                }
                else
                {
                    // Joins the first cluster whose center lies strictly closer than minDistance:
                    // with minDistance 0.5 the threshold is 0.25, so a point 0.4 away (0.16)
                    // joins, while one exactly 0.5 away starts a new cluster.
                    var oLs = _objs.Find(o => MathUtils.SqrDistance(o.Center, obj.Point) < _minDistanceSqr);
                    if (oLs != null)
                    {
                        oLs.Add(obj);
                    
                    }
                    else
                    {
                        _objs.Add(new OctList<T>(obj));
                        // The split happens when the number of clusters, not objects, passes
                        // maxCount: with maxCount 8 the ninth cluster triggers it, while any
                        // number of objects can join existing clusters first.
                        if (_objs.size > _maxCount)
                        {
                            Fill();
                            foreach (var ls in _objs)
                            {
                                // Clusters are broken up and each object re-added on its own, so
                                // the children rebuild clusters around their own first points.
                                foreach (var item in ls.Items)
                                {
                                    for (var i = 0; i < _leaves.size; i++)
                                    {
                                        var leaf = _leaves.buffer[i];
                                        if (leaf._bounds.Contains(item.Point))
                                        {
                                            leaf.Add(item);
                                            break;
                                        }
                                    }
                                }
                            }

                            _objs.Capacity = 0;
                            // From here on Add forwards to children instead of clustering.
                            _hasLeaves = true;
                        }
                    }
                }
            }

            private void Fill()
            {
                var extents = _bounds.extents;
                for (var i = 0; i < 2; i++)
                {
                    for (var j = 0; j < 2; j++)
                    {
                        for (var k = 0; k < 2; k++)
                        {
                            // Each octant is half the parent along every axis: for min (0,0,0) and
                            // size (4,4,4), extents is (2,2,2) and the eight children start at 0
                            // or 2 on each axis with size 2.
                            var min = _bounds.min + new Vector3(i*extents.x, j*extents.y, k*extents.z);
                            _leaves.Add(new Octleaf<T>(
                                Bounds2.FromMinMax(min, min + extents),
                                _maxCount,
                                _minDistance,
                                _leaves.CreateList())
                                );
                        }
                    }
                }
                
            }

            public bool Prune()
            {
                // Walks backwards so RemoveAt does not shift children still to be visited.
                for (var i = _leaves.size - 1; 0 <= i; i--)
                {
                    var leaf = _leaves[i];
                    if (leaf.Prune())
                    {
                        _leaves.RemoveAt(i);
                    }
                }
                _leaves.Trim();
                _objs.Trim();
                // True once this node keeps no children and no clusters, which lets the parent
                // remove it.
                return _leaves.size == 0 && 0 == _objs.size; 
            }

            public void Query(Bounds2 b, BestList<OctObject<T>> list)
            {
                if (!_bounds.Intersects(b))
                {
                    return;
                }
                // Both corners inside the query box mean the whole node is inside, so everything
                // below is added without per-cluster tests.
                if (b.Contains(_bounds.min) && b.Contains(_bounds.max))
                {
                    GetAll(list);
                    return;
                }
                foreach (var o in _objs)
                {
                    // A cluster is taken or skipped as a whole by its center, so members away from
                    // the center are judged by where the cluster's first point lies.
                    if (b.bounds.Contains(o.Center))
                    {
                        o.CopyTo(list);
                    }
                }
                for (var i = 0; i < _leaves.size; i++)
                {
                    var leaf = _leaves.buffer[i];
                    leaf.Query(b, list);
                }
            }

            private int GetGroupedCount()
            {
                var c = 0;
                foreach (var ls in _objs)
                {
                    // Each cluster adds its size minus one, counting objects that joined an
                    // existing cluster: clusters of 3 and 1 give 2.
                    c += ls.Items.Count - 1;
                }
                foreach (var leaf in _leaves)
                {
                    c += leaf.GetGroupedCount();
                }
                return c;
            }

            public string GetDebugInfo()
            {
                return string.Format("Objects: {0}, Bounds: {1}, Grouped: {2}", _objCount, _bounds, GetGroupedCount());
            }

            public void GetAll(BestList<OctObject<T>> list)
            {
                foreach (var o in _objs)
                {
                    list.AddRange(o.Items);
                }
                for (var i = 0; i < _leaves.size; i++)
                {
                    var leaf = _leaves.buffer[i];
                    leaf.GetAll(list);
                }
            }

            public IEnumerable<int> GetCounts()
            {
                // Yields this node's cluster count first, then each child's counts depth-first in
                // child order.
                yield return _objs.size;
                foreach (var leaf in _leaves)
                {
                    foreach (var count in leaf.GetCounts())
                    {
                        yield return count;
                    }
                }
            }

            public override string ToString()
            {
                return string.Format("[x{0}, {1}]", _objCount, _bounds);
            }
        }
