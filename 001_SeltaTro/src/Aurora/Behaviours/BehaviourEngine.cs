/*
 * Defines BehaviourEngine, holding an activePoints float array and a parameterless constructor.
 */
namespace Aurora.Behaviours
{
    public class BehaviourEngine
    {
        float[] activePoints;

        public BehaviourEngine()
        {

        }
    }
}
