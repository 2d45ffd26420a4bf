// Imported by VirtualTeacherOnboardingView; nothing of it is used there.
namespace Onboarding
{
}
