/*
 * Login credentials: user name, password and device identifier, all as strings.
 */
namespace DraroTra.API
{
    public class login
    {
       public string username { get; set; }
        public string password { get; set; }

       public string device { get; set; }
    }
}
