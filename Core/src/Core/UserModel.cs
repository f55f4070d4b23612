/*
 * Plain data holder for a user's id, email, company, installer and pin.
 */
namespace CORE
{
    public class UserModel
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public string Installer { get; set; }
        public string Pin { get; set; }
    }
}
