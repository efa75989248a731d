// Stand-in for Grasshopper's DataTree and GH_Path: items kept in branches, branches ordered by path.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    public class DataTree<T>
    {
        readonly List<GH_Path> _paths = new List<GH_Path>();
        readonly List<List<T>> _branches = new List<List<T>>();

        public int BranchCount => _branches.Count;

        public List<T> Branch(int index) => _branches[index];

        public GH_Path EnsurePath(params int[] path)
        {
            var p = new GH_Path(path);
            Find(p);
            return p;
        }

        public void Add(T data, GH_Path path) => Find(path).Add(data);

        List<T> Find(GH_Path path)
        {
            int i = _paths.FindIndex(p => p.CompareTo(path) >= 0);
            if (i >= 0 && _paths[i].CompareTo(path) == 0) return _branches[i];
            if (i < 0) i = _paths.Count;
            _paths.Insert(i, path);
            _branches.Insert(i, new List<T>());
            return _branches[i];
        }
    }
}

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IComparable<GH_Path>
    {
        public GH_Path(params int[] indices) { Indices = (int[])indices.Clone(); }

        public int[] Indices { get; }

        public int CompareTo(GH_Path other)
        {
            for (int i = 0; i < Math.Min(Indices.Length, other.Indices.Length); i++)
                if (Indices[i] != other.Indices[i]) return Indices[i].CompareTo(other.Indices[i]);
            return Indices.Length.CompareTo(other.Indices.Length);
        }

        public override bool Equals(object obj) => obj is GH_Path p && CompareTo(p) == 0;
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }
}
