/*
 * Keeps cached app content in one object that is serialized as a whole to its cache file: manuals
 * by code, news by page, action lists by code, plus links, the helpline phone, assistance centres
 * and interventions. The AddOrReplace methods store an entry and save at once. Plain property
 * setters do not save, so code that sets them must call Save itself. The Get methods return null
 * when a key is absent.
 */
using System.Collections.Generic;
using Core.Dto;
using Core.Model;

namespace Core.Storage.Data
{
    public class SettingsData
    {
        /// <summary>
        /// These are set here so that a new instance, or one loaded from JSON without these
        /// members, has empty dictionaries rather than null.
        /// </summary>
        public Dictionary<string, ManualModel> Manuals { get; set; } = new Dictionary<string, ManualModel>();
        public Dictionary<int, NewsResponseDto> NewsList { get; set; } = new Dictionary<int, NewsResponseDto>();
        public Dictionary<string, IList<ActionsDto>> Actions { get; set; } = new Dictionary<string, IList<ActionsDto>>();
        
        public LoginData OfflineLogin { get; set; }

        public void AddOrReplaceManual(string code, ManualModel manual)
        {
            // Null or empty codes are ignored without saving; the news and action methods do not
            // make this check.
            if (string.IsNullOrEmpty(code)) return;
            
            if (Manuals.ContainsKey(code)) Manuals[code] = manual;
            else Manuals.Add(code, manual);
                
            Save();
        }

        public ManualModel GetManual(string code)
        {
            if (Manuals.ContainsKey(code)) return Manuals[code];

            return null;
        }

        public string TermsAndConditionsLink { get; set; }
        public string ManualLink { get; set; }

        public string HelplinePhone { get; set; }

        public void AddOrReplaceNews(int page, NewsResponseDto news)
        {
            if (NewsList.ContainsKey(page))
                NewsList[page] = news;
            else
                NewsList.Add(page,news);
            
            Save();
        }

        public NewsResponseDto GetNews(int page)
        {
            if (NewsList.ContainsKey(page)) return NewsList[page];

            return null;
        }

        public AssistanceCenterModel AssistanceCenterList { get; set; }

        public InterventionModel InterventionList { get; set; }

		public void AddOrReplaceAction(string code, IList<ActionsDto> action)
        {
            if (Actions.ContainsKey(code))
                Actions[code] = action;
            else
                Actions.Add(code, action);

            Save();
        }

        public IList<ActionsDto> GetAction(string code)
        {
            if (Actions.ContainsKey(code)) 
                return Actions[code];

            return null;
        }

        /// <summary>
        /// Writes the whole object again, so each single-entry change serializes all cached
        /// content.
        /// </summary>
        public void Save()
        {
            Cache<SettingsData>.WriteToCache(this);
        }
    }
}
