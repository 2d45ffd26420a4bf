// Imported by AccountSelectionController; nothing of it is used there.
namespace MelvoRio.CantWaitToLearn.Programme.Service
{
}
