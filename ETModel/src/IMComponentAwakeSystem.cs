/*
 * Calls IMComponent.Awake when the ET framework creates the component.
 */
using UnityEngine;
using LitJson;

namespace ETModel {
    public class IMComponentAwakeSystem : AwakeSystem<IMComponent> {
        public override void Awake(IMComponent self) {
            self.Awake();
        }
    }
}
