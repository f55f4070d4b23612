/*
 * Holds a token string and its expiry time; the empty constructor sets neither.
 */
using Newtonsoft.Json;
using System;

namespace CORE.Model
{
    public class AccessToken
    {
        public string Token { get; set; }

        public DateTime ExpireAt { get; set; }

        public AccessToken()
        {
        }
    }
}
