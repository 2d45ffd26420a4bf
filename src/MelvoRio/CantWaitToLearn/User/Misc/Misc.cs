// Imported by UserProfileData; nothing of it is used there.
namespace MelvoRio.CantWaitToLearn.User.Misc
{
}
