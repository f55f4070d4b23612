/*
 * Language entry pairing a LanguageManager.Langs value with its display name, short form and flag.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Core.Dto;
using Core.Screens;
using ReactiveUI;

namespace Core.Model
{
    public class LanguageModel 
    {
        public LanguageManager.Langs Lang { get; set; }
        public string Name { get; set; }
        public string Short { get; set; }
        public string Flag { get; set; }
    }
}
