using System;

namespace Obvolix.Models
{
    public class Abscence : BaseModel<Abscence>
    {
        // Date and time range when the absence occurs
        public DateTime dated { get; set; }
        /// <summary>
        /// End of the absence range that dated begins.
        /// </summary>
        public DateTime datef { get; set; }

        // Optional reason/motif for the absence
        public string motif { get; set; }
    }
}
