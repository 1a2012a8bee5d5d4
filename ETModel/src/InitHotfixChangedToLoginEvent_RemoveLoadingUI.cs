/*
 * Defines a handler for the InitHotfixChangedToLogin event and a splash component. The splash
 * awake system builds the view and adds it full screen to the root. Play returns a task for its
 * fade transition. Dispose removes the view from the root before disposing it and then the entity.
 */
namespace ETModel
{

    [Event("InitHotfixChangedToLogin")]
    public class InitHotfixChangedToLoginEvent_RemoveLoadingUI : AEvent
    {

        protected override void Run()
        {
        }
    }
    
    public class FUISplashComponentSystem : AwakeSystem<FUISplashComponent>
    {
        public override void Awake(FUISplashComponent self)
        {
            self.Awake();
        }
    }
    
    public class FUISplashComponent : Entity
    {
        private FUISplashView fuiSplashView;

        public void Awake()
        {
            this.fuiSplashView = FUISplashView.CreateInstance();
            FairyGUI.GRoot.inst.AddChild(this.fuiSplashView);
            this.fuiSplashView.MakeFullScreen();
        }

        public ETTask Play()
        {
            return this.fuiSplashView.ui_fade.PlayAsync();
        }

        public override void Dispose()
        {
            FairyGUI.GRoot.inst.RemoveChild(this.fuiSplashView);
            this.fuiSplashView.Dispose();
            base.Dispose();
        }
    }
}
