/*
 * Scene installer for the password restore scene; it registers no bindings.
 */
using UnityEngine;
using Zenject;

namespace _UkraineMath.Scripts.Login.Context
{
    public class RestorePasswordInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
        }
    }
}
