/*
 * Holds the query parameters of the last deep link and reads them back as a string, int or long.
 * SetParams replaces the dictionary with the caller's own instance, OnEnter raises the
 * LoginFromAppParam event, and Reset empties the stored dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ETModel
{
    public class AssistantComponentAwakeSystem : AwakeSystem<AssistantComponent>
    {
        public override void Awake(AssistantComponent self)
        {
            self.Awake();
        }
    }

    public class AssistantComponent : Component
    {
        //保存 url?后的传参
        private Dictionary<string, string> dictQueryParams = new Dictionary<string, string>();

        public void Awake()
        {
            this.LogInfo("Assistant OnEnter: Params = " + dictQueryParams.ToJson());
        }

        public void SetParams(Dictionary<string, string> dictParams)
        {
            // Keeps the caller's dictionary instance itself, so a later Reset clears that same
            // instance.
            this.dictQueryParams = dictParams;
        }

        public void OnEnter()
        {
            // The callback stores the parameters before calling this, so LoginFromAppParam
            // handlers can read them through the getters.
            Game.EventSystem.Run("LoginFromAppParam");
            this.LogInfo("Assistant OnEnter: Params = " + dictQueryParams.ToJson());
        }

        public string GetStringParam(string name)
        {
            // Lookup is by exact name, and the callback stores keys in lowercase; a missing name
            // gives an empty string.
            if (dictQueryParams.TryGetValue(name, out string res)) return res;
            return string.Empty;
        }

        public int GetIntParam(string name)
        {
            try
            {
                // A missing name returns 0; a value that is not a number or is outside the Int32
                // range is logged and also returns 0.
                if (dictQueryParams.TryGetValue(name, out string res)) return System.Convert.ToInt32(res);
            }
            catch (System.Exception e)
            {
                this.LogError(e);
            }
            return 0;
        }

        public long GetLongParam(string name)
        {
            try
            {
                // Same as GetIntParam, but with the Int64 range.
                if (dictQueryParams.TryGetValue(name, out string res)) return System.Convert.ToInt64(res);
            }
            catch (System.Exception e)
            {
                this.LogError(e);
            }
            return 0;
        }

        /// <summary>
        /// 返回大厅登录时时调用
        /// </summary>
        public void Reset()
        {
            dictQueryParams.Clear();
        }
    }
}
