// Stand-in for the engine's PositionConstraint (UnityEngine.Animations): while active, its object
// sits at the weighted mean of its sources plus the translation offset, after the LateUpdates.
using System.Linq;

namespace UnityEngine.Animations
{
    public struct ConstraintSource
    {
        public Transform sourceTransform;
        public float weight;
    }

    public class PositionConstraint : Behaviour
    {
        ConstraintSource[] sources = new ConstraintSource[0];
        public bool constraintActive;
        public Vector3 translationOffset;
        public int sourceCount => sources.Length;

        public int AddSource(ConstraintSource source)
        {
            sources = sources.Append(source).ToArray();
            return sources.Length - 1;
        }

        public void RemoveSource(int index) => sources = sources.Where((_, i) => i != index).ToArray();

        internal void Apply()
        {
            float total = sources.Sum(s => s.weight);
            if (!constraintActive || total <= 0) return;
            var sum = new Vector3();
            foreach (var s in sources) sum += s.sourceTransform.position * (s.weight / total);
            transform.position = sum + translationOffset;
        }
    }
}
