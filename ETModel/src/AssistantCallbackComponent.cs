/*
 * Turns a deep-link URL into query parameters with lowercase keys and hands them to
 * AssistantComponent. For a URL present at launch, Awake only stores the parameters.
 * OnAssistantEnter re-reads Application.absoluteURL, stores the parameters and also calls OnEnter.
 * Each parse failure is logged and leaves the stored parameters as they were.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    public class AssistantCallbackComponent : MonoBehaviour
    {
        public static AssistantCallbackComponent inst;

        private AssistantComponent component { get { return Game.Scene.GetComponent<AssistantComponent>(); } }

        private void Awake()
        {
            inst = this;

            if (string.IsNullOrWhiteSpace(Application.absoluteURL))
            {
                return;
            }

            this.OnAssistantEnterInner(true, Application.absoluteURL);
        }

        public void OnAssistantEnter(string json)
        {
            this.OnAssistantEnterInner(false, Application.absoluteURL);
        }

        public void OnAssistantEnterInner(bool isCoolStart, string absoluteURL)
        {
            this.LogInfo("OnAssistantEnterInner  absoluteURL=" + absoluteURL);

            if (absoluteURL.Contains("bls://") == false)
            {
                this.LogError("absoluteURL.Contains(bls://) == false  absoluteURL=" + absoluteURL);
                return;
            }

            try
            {
                Dictionary<string, string> kvs = absoluteURL.Split('?')[1].Split('&')
                    .Select(x =>
                    {
                        if (string.IsNullOrWhiteSpace(x))
                        {
                            return null;
                        }

                        try
                        {
                            // A pair with no '=' makes IndexOf return -1, so Substring throws; the
                            // error is logged and that pair is dropped. Key and value are unescaped
                            // after the split, so an encoded '&' or '=' stays in its value.
                            int index = x.IndexOf('=');
                            return new string[] { x.Substring(0, index).UnEscapeURL(), x.Substring(index + 1).UnEscapeURL() };
                        }
                        catch (System.Exception e)
                        {
                            this.LogError(e);
                        }

                        return null;
                    })
                    .Where(x => x != null)
                    .Where(x => x.Length == 2)
                    .ToDictionary(x => x[0].ToLower(), y => y[1]);

                if (kvs.Count <= 0)
                {
                    throw new System.Exception("kvs.Count <= 0  absoluteURL=" + absoluteURL);
                }


                this.component.SetParams(kvs);

                // At cold start only the parameters are stored; OnEnter runs only on the
                // OnAssistantEnter path.
                if (!isCoolStart)
                {
                    this.component.OnEnter();
                }
            }
            catch (System.Exception e)
            {
                this.LogError(e);
            }
        }
    }
}
