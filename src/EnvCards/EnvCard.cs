/*
 * Base for environment cards. Show binds the card to a player and runs the subclass's ActionStart
 * effect. It then loads the matching EnvCardData asset and fills the player's envCardMenu with its
 * title, text, image and button labels. Subclasses supply the asset name and the callbacks stored
 * in the player's button1Action and button2Action.
 */
using System;
using Turnbased.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Turnbased.EnvCards
{
    public abstract class EnvCard
    {
        /// <summary>
        /// Set by Show; ActionStart and the callbacks returned by GetAction1 and GetAction2 all act
        /// on this player.
        /// </summary>
        protected Player player;

        protected abstract string GetScriptableName();
        public abstract Action GetAction1();
        public abstract Action GetAction2();

        protected virtual void ActionStart()
        {
        }

        /// <summary>
        /// Loads from the Resources folder under EnvCards; for example, the name "cyclone" loads
        /// EnvCards/cyclone.
        /// </summary>
        private EnvCardData GetCardData() => Resources.Load<EnvCardData>("EnvCards/" + GetScriptableName());

        public void Show(Player playerShow)
        {
            player = playerShow;
            // ActionStart runs before any menu field is set, so its AP and GP changes apply before
            // the card becomes visible.
            ActionStart();

            var data = GetCardData();

            var envCardMenu = player.envCardMenu;
            var button1 = envCardMenu.button1;
            var button2 = envCardMenu.button2;

            // Each button is shown only when its title in the asset is non-empty. This does not
            // depend on whether the matching action is null.
            button1.gameObject.SetActive(data.button1Title.Length >0);
            button2.gameObject.SetActive(data.button2Title.Length > 0);

            player.button1Action = GetAction1();
            player.button2Action = GetAction2();
            
            envCardMenu.title.text = data.title;
            envCardMenu.subtitle.text = data.subtext;
            envCardMenu.image.sprite = data.image;
            button1.GetComponentInChildren<Text>().text = data.button1Title;
            button2.GetComponentInChildren<Text>().text = data.button2Title;

            envCardMenu.gameObject.SetActive(true);
        }
    }
}
