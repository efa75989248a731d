// Stand-in for FastReport's report parameter: a name read from the .frx file and the value the
// program gives it before the report is prepared.
namespace FastReport.Data
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }
}
