/*
 * Declares a service type with no members.
 */
using Cysharp.Threading.Tasks;
using RestSharp;
using MelvoRio.CantWaitToLearn.User.Models;

namespace _UkraineMath.Scripts.TeacherRegistration.Services
{
    public class RegistrationService
    {
    }
}
