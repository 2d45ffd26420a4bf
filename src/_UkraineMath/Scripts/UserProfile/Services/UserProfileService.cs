/*
 * Empty MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;

namespace _UkraineMath.Scripts.UserProfile.Services
{
    public class UserProfileService : MonoBehaviour
    {
    
    }
}
