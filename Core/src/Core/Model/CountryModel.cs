/*
 * A data holder for a country: its Name, Short and Flag strings, with no behavior.
 */
using CORE.Extensions;
using Newtonsoft.Json;

namespace CORE.Model
{
    public class CountryModel
    {
        public string Name { get; set; }

        public string Short { get; set; }

        public string Flag { get; set; }
    }
}
