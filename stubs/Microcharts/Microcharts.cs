// Stand-in for Microcharts (not served by any registry here): only the members the app calls. A
// chart holds its entries; nothing is drawn.
using System.Collections.Generic;
using SkiaSharp;

namespace Microcharts
{
    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; }
    }

    public class RadialGaugeChart : Chart
    {
    }

    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; }
        public SKColor ValueLabelColor { get; set; }
    }
}
