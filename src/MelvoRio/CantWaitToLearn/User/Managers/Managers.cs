// Imported by UserProfileController; nothing of it is used there.
namespace MelvoRio.CantWaitToLearn.User.Managers
{
}
