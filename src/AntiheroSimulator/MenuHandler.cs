/*
 * Drives a level-select menu in two phases, depending on whether levelName is empty. While it is
 * empty, the box under the controller pointer is highlighted, and a trigger press on it starts a
 * fade that stores the box's scene name; once the screen is black, the head rig moves to the
 * designer board. After that, the blueprint image fades toward a target alpha, one press hides it
 * and sets readyToStart, and a further press fades out and loads the stored scene once the screen
 * goes black. A shared inputTimer rate-limits accepted presses.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace AntiheroSimulator
{
    public class MenuHandler : MonoBehaviour
    {
        [SerializeField]
        public AudioClipData startSoundEffect;
        [SerializeField]
        public AudioClipData selectSoundEffect;

        public LayerMask boxLayer;
        public Transform head;
        public Transform designerBoardPosition;
        public CameraEffectsHandler cameraEffectsHandler;
        public float fadeSpeed = 3.0f;
        public List<LevelBox> levelBoxes;

        public Image blueprint;
        public Image manual;
        private float blueprintDesiredAlpha;

        private string levelName;
        private bool readyToStart;
        private bool loadLevel;
        private float inputTimer;

        /// <summary>
        /// Lazily cached: an access while the field is null searches the scene, and later accesses
        /// reuse the result.
        /// </summary>
        private static MenuHandler _instance;
        public static MenuHandler instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<MenuHandler>();

                return _instance;
            }
        }

        void Start()
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
            // Ignores trigger presses for the first second after the menu opens; each accepted
            // press later pushes this forward by 0.5 s.
            inputTimer = Time.time + 1.0f;

            // The empty string marks "no level chosen", and every per-frame step tests for it.
            levelName = string.Empty;

            if (cameraEffectsHandler != null)
            {
                cameraEffectsHandler.FadeScreen("FadeIn");
            }

            blueprintDesiredAlpha = 1.0f;
            readyToStart = false;
            loadLevel = false;


            AudioSource audioSource = GetComponent<AudioSource>();
            if (audioSource != null)
            {
                audioSource.PlayOneShot(startSoundEffect.audioClip, startSoundEffect.volume);
            }
        }

        void Update()
        {
            // Nothing in the menu reacts until the platform check has passed.
            if (!PlatformSettings.instance.platformRequirementsPassed)
                return;


            // StartLevel runs before UpdateDesignerBoard, so the press that sets readyToStart
            // cannot also start loading in the same frame; the 0.5 s cooldown then blocks it in
            // later frames.
            StartLevel();
            UpdateDesignerBoard();
            ActivateBox();
            SelectBox();
        }

        private void ActivateBox()
        {
            if (levelName != string.Empty)
                return;


            // With nothing pointed at, every box is unselected; otherwise only the box whose
            // GameObject is the pointed object gets selected.
            GameObject pointedObject = ControllerHandler.instance.GetPointedObject();
            if(pointedObject == null)
            {
                foreach (LevelBox box in levelBoxes)
                {
                    box.UnSelectBox();
                }
                return;
            }

            foreach (LevelBox box in levelBoxes)
            {
                if (pointedObject == box.gameObject)
                {
                    box.SelectBox();
                    continue;
                }

                box.UnSelectBox();
            }
        }

        private void SelectBox()
        {
            if (levelName != string.Empty)
                return;


            if (ControllerHandler.instance.getTriggerDown && inputTimer < Time.time)
            {
                // The cooldown is taken before the selected box is looked up, so a press with no
                // box selected still blocks input for half a second.
                inputTimer = Time.time + 0.5f;

                LevelBox box = levelBoxes.Find(i => i.boxSelected);
                if (box == null)
                    return;

                // The scene name and screen-black handler are set only when the camera accepts the
                // fade; if it refuses, the menu stays in selection mode, although all boxes are
                // still unselected below.
                if(cameraEffectsHandler.FadeScreen("FadeOutIn"))
                {
                    levelName = box.sceneName;

                    AudioSource audioSource = GetComponent<AudioSource>();
                    if (audioSource != null)
                    {
                        audioSource.PlayOneShot(selectSoundEffect.audioClip, selectSoundEffect.volume);
                    }

                    cameraEffectsHandler.OnScreenBlack += ChangeHeadPosition;
                }


                foreach (LevelBox selectBox in levelBoxes)
                {
                    selectBox.UnSelectBox();
                }
            }
        }

        private void ChangeHeadPosition(object sender, EventArgs e)
        {
            // Unsubscribes first, so the move happens once per fade.
            cameraEffectsHandler.OnScreenBlack -= ChangeHeadPosition;

            head.transform.position = designerBoardPosition.position;
            // Turns the board's forward vector by minus the main camera's local yaw, so that the
            // head's yaw and the camera's own local yaw together face along the board's forward.
            head.transform.rotation = Quaternion.LookRotation(Quaternion.Euler(0, -Camera.main.transform.localEulerAngles.y, 0) * designerBoardPosition.forward);  
        }

        private void UpdateDesignerBoard()
        {
            if (levelName == string.Empty)
                return;


            // Exponential approach: at 60 fps with fadeSpeed 3, each frame closes about 5% of the
            // gap to blueprintDesiredAlpha, which starts at 1 and drops to 0 on the next press.
            blueprint.color = Color.Lerp(blueprint.color, new Color(blueprint.color.r, blueprint.color.g, blueprint.color.b, blueprintDesiredAlpha), Time.deltaTime * fadeSpeed);

            if (ControllerHandler.instance.getTriggerDown && inputTimer < Time.time && !readyToStart)
            {
                inputTimer = Time.time + 0.5f;
                readyToStart = true;

                blueprintDesiredAlpha = 0.0f;
            }
        }

        private void StartLevel()
        {
            // Runs only after a level is chosen and the blueprint was dismissed, and only until
            // loadLevel is set.
            if (levelName == string.Empty || !readyToStart || loadLevel)
                return;


            if (ControllerHandler.instance.getTriggerDown && inputTimer < Time.time)
            {
                inputTimer = Time.time + 0.5f;
                // If the fade is refused, the press still uses up the cooldown, but loadLevel
                // stays false, so a later press can retry.
                if (!cameraEffectsHandler.FadeScreen("FadeOut"))
                    return;

                loadLevel = true;

                blueprintDesiredAlpha = 0.0f;

                cameraEffectsHandler.OnScreenBlack += LoadLevel;
            }
        }

        private void LoadLevel(object sender, EventArgs e)
        {
            // Removes itself before loading, so the handler cannot fire a second scene load.
            cameraEffectsHandler.OnScreenBlack -= LoadLevel;

            SceneManager.LoadScene(levelName);
        }
    }

}
