// Stand-in for Grasshopper's number slider: a value kept within its limits, fed to the parameters it is wired to.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel.Special
{
    public class GH_SliderBase
    {
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; } = 100m;
        public decimal Value { get; set; }
    }

    public class GH_NumberSlider : GH_DocumentObject, IGH_Param
    {
        public GH_NumberSlider() : base("Number Slider", "Slider", "Numeric slider for single values", "Params", "Input") { }

        public GH_SliderBase Slider { get; } = new GH_SliderBase();
        public decimal CurrentValue => Slider.Value;
        public override Guid ComponentGuid => new Guid("57da07bd-ecab-415d-9d86-af36d7073abc");

        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public IList<IGH_Param> Recipients { get; } = new List<IGH_Param>();
        public object VolatileData => (double)CurrentValue;

        public bool SetSliderValue(decimal value)
        {
            Slider.Value = Math.Max(Slider.Minimum, Math.Min(Slider.Maximum, value));
            return true;
        }

        /// <summary>The components the slider feeds are expired with it.</summary>
        public override void ExpireSolution(bool recompute)
        {
            foreach (IGH_Param recipient in Recipients)
                (recipient as GH_Param)?.Owner?.ExpireSolution(false);
            base.ExpireSolution(recompute);
        }
    }
}
