/*
 * Carries a single Sound flag and no other state.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;

namespace Core.Model
{
    public class LoginModel
    {
        public bool Sound { get; set; }
    }
}
