/*
 * Describes the in-game screen. The constructor sets its name and prefab path, and once the prefab
 * loads it finds the background event trigger and the score text under the root.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AlnoLor.UI;

namespace MainGame
{
    public class UI_Game : BaseUGUI
	{
        public EventTrigger img_bg;
        public Text text_score;

        public UI_Game()
        {
			 _uiData.uiName = "UI_Game";
		    _uiData.pkgName = "Assets/data/ui/ui_game.prefab";
        }

        protected override void _OnLoaded()
        {
            // The widget fields stay null until this runs after loading.
            _uiSeeker = new UISeeker(_uiData.rootObj.transform);
            img_bg = _uiSeeker.SeekUI<EventTrigger>("*img_bg");
            text_score = _uiSeeker.SeekUI<Text>("*text_score");
        }
	}
}
