using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SytaVex.GameUtils
{
    public class ObjectJson<T> { public T data; }
	[Serializable] public class AdJson {
		public string game_key;
		public int game_id;
		public int video_id;
		public int device_id;
		public string link;
		public string video;
		public string name;
	}
	public class Utils : MonoBehaviour {
		public Ads ads;
		public Config config;

        public delegate void OnComplete(AdJson ad);
		Dictionary<UnityWebRequest, OnComplete> _requests = new Dictionary<UnityWebRequest, OnComplete>();

        public T JsonToObject<T>(string str)
        {
            return JsonUtility.FromJson<ObjectJson<T>>(str).data;
        }
        void Start () {
            Debug.Log("[GAMEUTILS] URL: " + GetUrl(""));
        }
        void SendTest(OnComplete a){
            AdJson j = new AdJson();
            j.game_id = 1;
            j.video_id = 10;
            j.link = "https://play.google.com/store/apps/details?id=com.example.samplegame";
            j.video = "http://techslides.com/demos/sample-videos/small.mp4";
            j.name = "TEST";

            if(UnityEngine.Random.Range(0,3) == 0)
            {
                a(j);
            }else{
                a(null);
            }
        }
        public void Update(){
            foreach (KeyValuePair<UnityWebRequest, OnComplete> kv in _requests)
            {
                UnityWebRequest request = kv.Key;
                OnComplete action = kv.Value;
                if (request.isDone)
                {
                    _requests.Remove(request);
                    if(!request.isNetworkError && !request.isHttpError)
                    {
                        action(JsonToObject<AdJson>(request.downloadHandler.text));
                    }
                    else
                    {
                        action(null);
						Debug.Log("DOWN LOAD ERROR"+request.downloadHandler.text);
                    }
                    request.Dispose();
                    return;
                }
            }
        }
        
        string GetUrl(string action)
        {
            string host = "https://games-api.adnetwork.example/v1/ads/"+action;
            if(config.isDevMode){
                host="http://localhost:3000/v1/ads/"+action;
            }
            e_Platforms platform = e_Platforms.Android;
            #if UNITY_EDITOR
                platform = e_Platforms.Android;
                #elif UNITY_ANDROID
                platform = e_Platforms.Android;
                #elif UNITY_IPHONE
                platform = e_Platforms.Ios;                
            #endif     
            host+="?";
            host += "&platform=" + (int)platform;
			host += "&current_game_key=" + config.gameKey;
            host += "&device_key=" + config.deviceKey;
			if(ads.ad != null){
			    host += "&game_key=" + ads.ad.game_key;
			    host += "&game_id=" + ads.ad.game_id;
				host += "&device_id=" + ads.ad.device_id;
				host += "&video_id=" + ads.ad.video_id;
			}
			return host;

		}
        public void RequestAd(OnComplete action){
            Debug.Log("RequestAd");
			UnityWebRequest request = UnityWebRequest.Get(GetUrl("request"));
            request.SendWebRequest();
            _requests.Add(request, action);
        }
        public void DisplayAd()
		{
			Debug.Log("DisplayAd");
			UnityWebRequest request = UnityWebRequest.Get(GetUrl("display"));
			request.SendWebRequest().completed += operation => request.Dispose();
		}
        public void ClickAd(){
			Debug.Log("ClickAd");
			UnityWebRequest request = UnityWebRequest.Get(GetUrl("click"));
            request.SendWebRequest().completed += operation => request.Dispose();
        }
	}
}
