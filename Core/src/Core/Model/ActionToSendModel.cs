/*
 * Flat record of one action: its ActionType and DateTime, with cover name, code and name.
 */
using Core.Dto;
using System;

namespace Core.Model
{
    public class ActionToSendModel
    {
        public string CoverName { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public ActionType Action { get; set; }
        public DateTime Date { get; set; }
    }
}
