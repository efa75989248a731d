namespace SeltaTro.Template.Code
{
    /// <summary>
    /// Compare step tests, stored in the step's "Value" column in the order of StepEditor's
    /// Comparisons; 0 (==) is the default case of the engines.
    /// </summary>
    public static class Relational
    {
        public const int LessThan = 1;
        public const int LessThanEquals = 2;
        public const int GreaterThan = 3;
        public const int GreaterThanEquals = 4;
        public const int NotEqual = 5;
    }
}
