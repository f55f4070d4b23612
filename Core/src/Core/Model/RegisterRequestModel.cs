/*
 * Flattened registration record: one Address string replaces the street, postal code, city and
 * nation fields. It adds an Id and drops the confirmation PIN and all flags.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Core.Dto;
using ReactiveUI;

namespace Core.Model
{
    public class RegisterRequestModel
    {
        public int Id { get; set; }
        public string Company { get; set; }
        public string Address { get; set; }
        public string VTA { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Pin { get; set; }
    }
}
