/*
 * Country entry with name, short form, flag and code; RegisterModel uses it for Nation and
 * CountryCode.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Core.Dto;
using ReactiveUI;

namespace Core.Model
{
    public class CountryCodeModel 
    {
        public string Name { get; set; }
        public string Short { get; set; }
        public string Flag { get; set; }
        public string Code { get; set; }
    }
}
