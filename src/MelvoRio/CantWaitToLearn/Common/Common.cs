// Imported by RegisterWidgetView; nothing of it is used there.
namespace MelvoRio.CantWaitToLearn.Common
{
}
