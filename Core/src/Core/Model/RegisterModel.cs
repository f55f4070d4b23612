/*
 * Holds registration form state: company and address fields, a nation and a phone country code,
 * the phone number and email, two PIN entries, four privacy consent flags and three step flags.
 * Sound starts enabled and every privacy flag starts unset.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Core.Dto;
using ReactiveUI;

namespace Core.Model
{
    public class RegisterModel
    {
        public string Company { get; set; }
        public string Street { get; set; }
        public string Cap { get; set; }
        public string City { get; set; }
        public CountryCodeModel Nation { get; set; }
        public string VTA { get; set; }
        public CountryCodeModel CountryCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool FirstStep { get; set; }
        public bool Sound { get; set; } = true;
        public string Pin { get; set; }
        public string VPin { get; set; }
        public bool Privacy1 { get; set; } = false;
        public bool Privacy2 { get; set; } = false;
        public bool Privacy3 { get; set; } = false;
        public bool Privacy4 { get; set; } = false;
        public bool SecondStep { get; set; }
        public bool ThirdStep { get; set; }
    }
}
