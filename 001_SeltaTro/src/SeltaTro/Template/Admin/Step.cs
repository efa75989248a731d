namespace SeltaTro.Template.Admin
{
    public class Step
    {
        /// <summary>
        /// The action a new step starts with: a jump to another sequence, the Goto code.
        /// </summary>
        public enum StepType
        {
            ssJumpSequence = SeltaTro.Template.Code.Actions.Goto
        }
    }
}
