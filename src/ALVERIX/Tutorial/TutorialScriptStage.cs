/*
 * Base for one tutorial sub-sequence, holding the controller and owning TutorialScript for use by
 * a subclass's Play.
 */
using UnityEngine;

namespace ALVERIX.Tutorial
{
    public abstract class TutorialScriptStage
    {
        protected TutorialController Controller;
        protected TutorialScript Context;
        public TutorialScriptStage(TutorialController controller, TutorialScript context)
        {
            Controller = controller;
            Context = context;
        }
        public abstract Cysharp.Threading.Tasks.UniTask Play();
    }
}
