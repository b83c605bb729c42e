using System.Collections;
using _jalbeRen.TACoreUtils.FileUtils;
using Lantaro.MyChild;
using PRIBEVAN.Events;
using PRIBEVAN.Quality;
using UnityEngine;

namespace PRIBEVAN
{
    /// <summary>
    /// The start of the game, held by the first scene: loads the rule sets, creates the services on
    /// objects kept across scene loads once the save file has loaded (they read preferences as they
    /// wake), and pulses GameLoaded once every service is set up.
    /// </summary>
    public class GameStarter : MonoBehaviour
    {
        void Awake()
        {
            FrameworkRules.Instance.LoadAllRules();
            GlobalProperties.Instance.LoadAllRules();
            InternalProperties.Instance.LoadAllRules();
            StartCoroutine(CreateServices());
        }

        IEnumerator CreateServices()
        {
            yield return new WaitUntil(() => TAFileUtils.Instance.IsLoaded());

            CreateService<ServiceManager>().OnAllServicesSetup += OnAllServicesSetup;
            CreateService<Game>();
            CreateService<SceneService>();
            CreateService<LoadingService>();
            CreateService<QualitySettingService>();
            CreateService<GameEventService>();
            CreateService<LocalisationService>();
            CreateService<DialogueService>();
            CreateService<ModalService>();
            CreateService<AssetBundleService>();
            CreateService<DebugFunctions>();
        }

        static T CreateService<T>() where T : Component
        {
            var serviceObject = new GameObject(typeof(T).Name);
            DontDestroyOnLoad(serviceObject);
            return serviceObject.AddComponent<T>();
        }

        void OnAllServicesSetup()
        {
            ServiceManager.Instance.FinishedPulse = true;
            MessageManager.BroadcastStatic<GameLoaded>();
        }
    }
}
