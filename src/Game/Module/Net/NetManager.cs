/*
 * Runs HTTP GET and POST requests as coroutines on the singleton instance and reports each outcome
 * through callbacks that receive the request url. The static Get, Post and PostForm methods only
 * start the matching private coroutine, so they need the singleton's GameObject to exist and be
 * active. The UnityWebRequest paths apply the configurable timeout and sort results by network
 * error or HTTP status, while Post sends a GB2312-encoded body through the older WWW class and
 * reports only its error string or its bytes. StopAll ends every request still in flight, and
 * those requests never call back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Hawk;
using UnityEngine;
using UnityEngine.Networking;

public class NetManager : BaseMonoSingleton<NetManager>
    {
        /// <summary>
        /// 是否有网
        /// </summary>
        public static bool netWorkReachable => (Application.internetReachability != NetworkReachability.NotReachable);

        /// <summary>
        /// Timeout in seconds for the UnityWebRequest paths. It stays 5 until Initialize is called,
        /// and calling Initialize() with no argument sets it to 3. The WWW-based Post does not use
        /// it.
        /// </summary>
        private int TimeOut = 5;

        public void Initialize(int timeOut = 3)
        {
            this.TimeOut = timeOut;
        }

        /// <summary>
        /// Returns at once. onSuccess or onError runs later from the coroutine, on Unity's main
        /// thread.
        /// </summary>
        public static void Post(string url, string bodyString, Action<string, byte[]> onSuccess,
            Action<string, string> onError)
        {
            Instance.StartCoroutine(Instance._PostAsync(url, bodyString, onSuccess, onError));
        }
        
        public static void PostForm(string url, Dictionary<string, string> formFields, Action<string, byte[]> onSuccess,
            Action<string, string> onError)
        {
            Instance.StartCoroutine(Instance._PostForm(url, formFields, onSuccess, onError));
        }

        public static void Get(string url, Action<string, byte[]> onSuccess, Action<string, string> onError)
        {
            Instance.StartCoroutine(Instance._GetAsync(url, onSuccess, onError));
        }

        private IEnumerator _GetAsync(string url, Action<string, byte[]> onSuccess, Action<string, string> onError)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
            {
                webRequest.timeout = TimeOut;
                //Content-Type必须是application/json才行，否则Charset会默认跟随操作系统的默认编码
                webRequest.SetRequestHeader("Content-Type", " application/json");
                
                // Suspends the coroutine until the request finishes, fails or hits the timeout.
                yield return webRequest.Send();

                // isNetworkError covers transport failures such as DNS, connection or timeout.
                // HTTP error statuses do not set it and are sorted by the switch below instead.
                if (webRequest.isNetworkError)
                {
                    onError(url, webRequest.error);
                }
                else
                {
                    // Only status 200 counts as success. 404 and 500 are tagged "[1]", and any
                    // other code, for example 204 or 302, is tagged "[2]" and also goes to
                    // onError.
                    switch (webRequest.responseCode)
                    {
                        case 200:
                            if (onSuccess != null)
                                onSuccess(url, webRequest.downloadHandler.data);
                            break;
                        case 404:
                        case 500:
                            if (onError != null)
                                onError(url, "[1]response code:" + webRequest.responseCode);
                            break;
                        default:
                            if (onError != null)
                                onError(url, "[2]response code:" + webRequest.responseCode);
                            break;
                    }
                }
            }
        }

        private IEnumerator _PostAsync(string url, string bodyString, Action<string, byte[]> onSuccess,
            Action<string, string> onError)
        {
            string trueUrl = url;
            // The body is sent as GB2312 bytes, not UTF-8, so the server must decode it the same
            // way.
            byte[] bodyRaw = System.Text.Encoding.GetEncoding("GB2312").GetBytes(bodyString);
            var header = new Dictionary<string, string>();
            header.Add("Content-Type", "application/json");

            using (WWW webRequest = new WWW(trueUrl, bodyRaw, header))
            {
                // The error is checked once right after the WWW is constructed and again after it
                // completes.
                if (!String.IsNullOrEmpty(webRequest.error))
                {
                    if (onError != null) onError(url, webRequest.error);
                }

                // Yielding a WWW suspends the coroutine until the download completes or fails.
                yield return webRequest;

                if (!String.IsNullOrEmpty(webRequest.error))
                {
                    if (onError != null) onError(url, webRequest.error);
                }
                else
                {
                    // On success the raw response bytes are passed on. This path does not inspect
                    // the status code, so only a non-empty error string routes to onError.
                    if (onSuccess != null) onSuccess(url, webRequest.bytes);
                }
            }
        }
        
        private IEnumerator _PostForm(string url, Dictionary<string, string> formFields, Action<string, byte[]> onSuccess,
            Action<string, string> onError)
        {
            // UnityWebRequest.Post with a dictionary form-encodes the fields into the body. The
            // Content-Type header set next states that encoding explicitly.
            using (UnityWebRequest webRequest = UnityWebRequest.Post(url, formFields))
            {
                webRequest.timeout = TimeOut;
                //Content-Type必须是application/x-www-form-urlencoded才行，否则Charset会默认跟随操作系统的默认编码
                webRequest.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
                yield return webRequest.Send();

                if (webRequest.isNetworkError)
                {
                    onError(url, webRequest.error);
                }
                else
                {
                    switch (webRequest.responseCode)
                    {
                        case 200:
                            if (onSuccess != null)
                                onSuccess(url, webRequest.downloadHandler.data);
                            break;
                        case 404:
                        case 500:
                            if (onError != null)
                                onError(url, "[1]response code:" + webRequest.responseCode);
                            break;
                        default:
                            if (onError != null)
                                onError(url, "[2]response code:" + webRequest.responseCode);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Posts bodyString through UnityWebRequest.Post, sets a JSON Content-Type, and reports
        /// results with the same status-code rules as _GetAsync.
        /// </summary>
        private IEnumerator _PostAsync1(string url, string bodyString, Action<string, byte[]> onSuccess,
            Action<string, string> onError)
        {
            using (UnityWebRequest webRequest = UnityWebRequest.Post(url, bodyString))
            {
                webRequest.timeout = TimeOut;
                //Content-Type必须是application/json才行，否则Charset会默认跟随操作系统的默认编码
                webRequest.SetRequestHeader("Content-Type", " application/json");
                
                yield return webRequest.Send();

                if (webRequest.isNetworkError)
                {
                    onError(url, webRequest.error);
                }
                else
                {
                    switch (webRequest.responseCode)
                    {
                        case 200:
                            if (onSuccess != null)
                                onSuccess(url, webRequest.downloadHandler.data);
                            break;
                        case 404:
                        case 500:
                            if (onError != null)
                                onError(url, "[1]response code:" + webRequest.responseCode);
                            break;
                        default:
                            if (onError != null)
                                onError(url, "[2]response code:" + webRequest.responseCode);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops every coroutine on this behaviour, including pending requests, and none of their
        /// callbacks will run.
        /// </summary>
        public void StopAll()
        {
            StopAllCoroutines();
        }
    }
