/*
 * Experience level stored per side; FirstTimeUser is the zero default.
 */
namespace Galmeria.Phoenix
{
    public enum ClientExperience
    {
        FirstTimeUser,
        ExperiencedUser
    }
}
