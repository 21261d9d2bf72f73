/*
 * Plain data shapes for service replies: a code, message and text result, and a user id with name.
 */
namespace PelraVel.Helper
{
    public class ResponseResult
    {
        public int code { get; set; }
        public string msg { get; set; }
        public string responsetxt { get; set; }
    }

    public class UserResult
    {
        public long userid { get; set; }
        public string username { get; set; }
    }
}
