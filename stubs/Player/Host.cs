// Stand-in for the Unity player: what the built player and the Root scene's file would do at start.
// It points the data folder, hands the engine the scene table, gives PlayerPrefs the local settings
// when they are not yet set, and creates the Root scene object with its RootScene component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts;
using Assets.Scripts.API.Logics;
using Assets.Scripts.Scenes.Root;
using Assets.Scripts.Scenes.Shared;
using Assets.Scripts.Scenes.Shared.Layouts;
using UnityEngine;
using UnityEngine.UI;

namespace KyVuong.Player
{
    public static class Host
    {
        public const int SettingsPort = 18080;
        public const int ServerPort = 18090;

        // What the Unity scene files say: scene name, the tag of its root object, the controller of its first child
        static readonly (string name, string id, Type controller)[] Scenes =
        {
            ("Login",              "Login",              typeof(Assets.Scripts.Scenes.Login.LoginScene)),
            ("MainHall",           "MainHall",           typeof(Assets.Scripts.Scenes.MainHall.MainHallController)),
            ("GameHallNew",        "GameHall",           typeof(Assets.Scripts.Scenes.GameHall.GameHallNewScene)),
            ("InGameNew",          "InGame",             typeof(Assets.Scripts.Scenes.InGameNew.GameScene)),
            ("ProfileNew",         "Profile",            typeof(Assets.Scripts.Scenes.Profile.ProfileController)),
            ("Friends",            "Friends",            typeof(Assets.Scripts.Scenes.Friends.FriendsController)),
            ("Mailbox",            "Mailbox",            typeof(Assets.Scripts.Scenes.Mailbox.MailboxController)),
            ("TopPlayers",         "TopPlayers",         typeof(Assets.Scripts.Scenes.TopPlayers.TopPlayersController)),
            ("Shop",               "Shop",               typeof(Assets.Scripts.Scenes.Shop.ShopController)),
            ("Rewards",            "Rewards",            typeof(Assets.Scripts.Scenes.Rewards.RewardsController)),
            ("DailyQuests",        "DailyQuests",        typeof(Assets.Scripts.Scenes.Rewards.DailyQuestController)),
            ("FacebookInvitation", "FacebookInvitation", typeof(Assets.Scripts.Scenes.Rewards.FBInviteController)),
            ("LuckyBox",           "LuckyBox",           typeof(Assets.Scripts.Scenes.Rewards.LuckyBoxController)),
            ("Events",             "Events",             typeof(Assets.Scripts.Scenes.Events.EventController)),
        };

        /// <summary>
        /// Starts the client as the player does: returns the Root scene object.
        /// </summary>
        public static GameObject Start(string dataDir, int settingsPort = SettingsPort, int serverPort = ServerPort)
        {
            Engine.Reset();
            FreshDomain(typeof(RootScene).Assembly);
            Directory.CreateDirectory(dataDir);
            Engine.DataPath = Path.GetFullPath(dataDir);

            foreach (var s in Scenes)
            {
                Engine.RegisterScene(s.name, "Scene_" + s.id, s.controller, BuildScene);
            }
            // The scenes' lists are laid out by a stack layout
            Engine.RegisterConcrete(typeof(LayoutBase), typeof(StackLayout));
            // The items each list's prefab carries
            var listItem = typeof(Assets.Scripts.Scenes.Shared.SimpleList.ListItemBase);
            Engine.RegisterConcrete(listItem, typeof(Assets.Scripts.Scenes.MainHall.DailyNewsItem), typeof(Assets.Scripts.Scenes.MainHall.DailyNewsDialog));
            Engine.RegisterConcrete(listItem, typeof(Assets.Scripts.Scenes.GameHall.RoomTable), typeof(Assets.Scripts.Scenes.GameHall.Room));
            Engine.RegisterConcrete(listItem, typeof(Assets.Scripts.Scenes.GameHall.RevengeGame), typeof(Assets.Scripts.Scenes.GameHall.RevengeRoom));
            Engine.RegisterConcrete(listItem, typeof(Assets.Scripts.Scenes.Friends.FriendRequestListItem), typeof(Assets.Scripts.Scenes.Friends.FriendRequestList));
            Engine.RegisterConcrete(listItem, typeof(Assets.Scripts.Scenes.InGameNew.Dialogs.InvitePlayerListItem), typeof(Assets.Scripts.Scenes.InGameNew.Dialogs.InvitePlayerList));
            Engine.RegisterConcrete(listItem, typeof(Assets.Scripts.Scenes.TopPlayers.TopPlayerSimpleListItem), typeof(Assets.Scripts.Scenes.TopPlayers.PlayerList));
            // A table grid holds its tiles in the scene: a column of them, as many as one page of it shows
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.GameHall.RoomList), list =>
            {
                var tiles = ((Assets.Scripts.Scenes.GameHall.RoomList)list).itemContainer;
                for (int i = 1; i <= 7; i++)
                {
                    Blank(tiles.transform, "table" + i).AddComponent<Assets.Scripts.Scenes.GameHall.RoomTable>();
                }
            });
            // The events' two pages, the list and an event's page, slide in turn (the code opens them, no button does)
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.Events.EventController), scene =>
            {
                var events = (Assets.Scripts.Scenes.Events.EventController)scene;
                events.tabs = Blank(events, "pages").AddComponent<Assets.Scripts.Scenes.Shared.Tabs.SlideTab>();
                Tabs(events.tabs, new string[0], events.list.gameObject, events.detail.gameObject);
            });
            // The invite dialog's two tabs (players looking for a table, friends) show its one list
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.InGameNew.Dialogs.InvitePlayerDialog), c =>
            {
                var dialog = (Assets.Scripts.Scenes.InGameNew.Dialogs.InvitePlayerDialog)c;
                Tabs(dialog.tabs, new[] { "tabPlayers", "tabFriends" }, dialog.inviteList.gameObject, dialog.inviteList.gameObject);
            });
            // The table's player popup holds its menu (the profile, the kick); the table's chat its emoticons, each a picture and
            // the text that stands for it in a message
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.Shared.Popups.MenuPopup), popup =>
                ((Assets.Scripts.Scenes.Shared.Popups.MenuPopup)popup).items = new[] { "btnProfile", "btnKick" }.Select(m => Blank(popup, m).AddComponent<Button>()).ToArray());
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.InGameNew.GameChat), chat =>
            {
                var faces = new[] { (":)", "smile"), (":D", "laugh"), (":(", "sad"), (";)", "wink") };
                ((Assets.Scripts.Scenes.InGameNew.GameChat)chat).emoticonSet.emoticons = faces.Select((m, i) =>
                {
                    var sprite = Sprite.Create(null, new Rect(0, 0, 48, 48), Vector2.zero);
                    sprite.name = m.Item2;
                    return new Assets.Scripts.Scenes.InGameNew.Chat.ChatEmoticon { id = i, text = m.Item1, sprite = sprite };
                }).ToArray();
            });
            // The account dialog's three panels, one shown at a time (change the password, link an account, the linked account),
            // and the debug dialog's tabs (the logs, the settings)
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.Shared.Dialogs.PersonalProfileDialog), c =>
            {
                var states = ((Assets.Scripts.Scenes.Shared.Dialogs.PersonalProfileDialog)c).states;
                states.states = new[] { "changePassword", "changeProfile", "linkedProfile" }.Select(m => Child(c, m)).ToArray();
                states.Apply();
            });
            Engine.RegisterContent(typeof(Assets.Scripts.Scenes.Shared.Dialogs.DebugDialog), c =>
            {
                var dialog = (Assets.Scripts.Scenes.Shared.Dialogs.DebugDialog)c;
                Tabs(dialog.tabs, new[] { "tabLogs", "tabSettings" }, dialog.logs.gameObject, dialog.settings.gameObject);
            });
            // The shop's purchase dialog and the payment dialog, as their prefabs wire them
            Engine.RegisterConcrete(typeof(Assets.Scripts.Scenes.Shop.PurchaseComfirmationController), typeof(PurchaseConfirmationPrefab));
            Engine.RegisterConcrete(typeof(Assets.Scripts.Scenes.Payment.PaymentController), typeof(PaymentPrefab));
            // The settings menu's switches are buttons with a label
            Engine.RegisterLabeled(typeof(Assets.Scripts.Forms.uiToggle));
            // The prefabs loaded from Resources that hold more than a blank: the toast's (made once and kept, its callout
            // hides when its time is up) and the profile dialog's (its page as the Profile scene's)
            Resources.Load<GameObject>("prefabs/callout-toast").AddComponent<Toast>().callout.destroyWhenHide = false;
            BuildProfile(Resources.Load<GameObject>("dialogs/dialog-profile-update").AddComponent<Assets.Scripts.Scenes.Profile.ProfileDialogNew>().profile);

            // Local settings: the settings page and the game server on this machine, so that the code's own
            // defaults, which name a fixed address, are never used
            var web = "http://127.0.0.1:" + settingsPort + "/";
            var local = new Dictionary<string, string>
            {
                { "S_settingurls",     "[\"" + web + "settings\"]" },
                { "S_fallbackurl",     web },
                { "S_serveripaddress", "127.0.0.1" },
                { "S_port",            serverPort.ToString() },
                { "S_eventurl",        web + "events" },
                { "S_guideurl",        web + "guides" },
                { "D_serverip1",       "127.0.0.1" },
                { "D_serverip2",       "127.0.0.1" },
                { "D_serverip3",       "127.0.0.1" },
                { "L_APP_VERSION",     Application.version },
            };
            foreach (var item in local)
            {
                if (!PlayerPrefs.HasKey(item.Key))
                {
                    PlayerPrefs.SetString(item.Key, item.Value);
                }
            }
            PlayerPrefs.Save();

            var root = Engine.CreateBlank("Root");
            root.AddComponent<RootScene>();

            // The Root scene's resource data: an entry for each item and trophy the game knows (their art is blank)
            var resource = Globals.Resource;
            foreach (var item in Globals.Settings.ItemsInfo)
            {
                var list = item.Id < resource.knownItems.PREVENT_KICK_WAND ? resource.avatars : resource.wands;
                list.Add(new Globals.GameResource.ShoppingLookupItem { id = item.Id });
            }
            foreach (AchievementLogics.TrophyTypes id in Enum.GetValues(typeof(AchievementLogics.TrophyTypes)))
            {
                resource.trophies.Add(new Globals.GameResource.TrophyLookupItem { id = id });
            }
            return root;
        }

        /// <summary>
        /// What each scene file holds beside its controller's own fields: the header's back button, wired to the
        /// scene's GoBack (the phone's back key does the same), the footer bar of the main hall, the tabs of the
        /// Login screen and the mailbox, and the mailbox's compose button.
        /// </summary>
        static void BuildScene(Component controller)
        {
            var scene = (SceneBase)controller;
            Blank(scene, "btnBack").AddComponent<Button>().onClick.AddListener(scene.GoBack);

            if (scene.SceneId == SceneIds.MainHall)
            {
                Blank(scene, "footer").AddComponent<FooterPanelController>();
            }

            var mailbox = scene as Assets.Scripts.Scenes.Mailbox.MailboxController;
            if (mailbox != null)
            {
                Tabs(mailbox.gameObject.AddComponent<Assets.Scripts.Scenes.Shared.Tabs.TabBase>(), new[] { "tabInbox", "tabAdmin", "tabSent" },
                    mailbox.lstInbox.gameObject, mailbox.lstAdmin.gameObject, mailbox.lstSent.gameObject);
                Blank(scene, "btnCompose").AddComponent<Button>().onClick.AddListener(mailbox.ComposeMail);
            }

            var hall = scene as Assets.Scripts.Scenes.GameHall.GameHallNewScene;
            if (hall != null)
            {
                Tabs(hall.tabs, new[] { "tabWaiting", "tabHot", "tabRevenge" }, hall.waitingRoom.gameObject, hall.hotRoom.gameObject, hall.revengeRoom.gameObject);
            }

            // The Friends scene's tabs (the search's panel holds its box, button and list) and its search list's kind;
            // the Profile scene's page (BuildProfile)
            var friends = scene as Assets.Scripts.Scenes.Friends.FriendsController;
            if (friends != null)
            {
                friends.lstSearch.ListType = Assets.Scripts.Scenes.Friends.FriendList.ItemType.Invite;
                Tabs(friends.tabs, new[] { "tabFriends", "tabRequests", "tabSearch" }, friends.lstFriends.gameObject, friends.lstRequests.gameObject,
                    Panel(friends, "search", friends.txtSearch, friends.btnSearch, friends.lstSearch));
            }
            var profile = scene as Assets.Scripts.Scenes.Profile.ProfileController;
            if (profile != null)
            {
                BuildProfile(profile.profile);
            }

            // the table's setup panels, one shown at a time (watching, owner, challenger, play again), the board's move marker and Cờ Úp area
            var table = scene as Assets.Scripts.Scenes.InGameNew.GameScene;
            if (table != null)
            {
                var setup = table.tableSetup;
                setup.states.states = new[] { "observer", "owner", "challenger", "playAgain" }.Select(m => Child(setup, m)).ToArray();
                setup.states.Apply();
                // a move marker shows its dot as a child
                Blank(table.board.prefabMove.transform, "dot");
                // the board's Cờ Úp area is the scene's one
                UnityEngine.Object.Destroy(table.board.coupArea.gameObject);
                table.board.coupArea = table.coupArea;
                // an avatar button's picture is the avatar; the result's labels show in its money and Elo animation
                foreach (var player in new[] { table.header.leftPlayer, table.header.rightPlayer })
                {
                    player.btnAvatar.targetGraphic = player.imgAvatar;
                    player.lblDeltaMoney.transform.SetParent(player.moneyEloAnimator.transform, false);
                    player.lblDeltaElo.transform.SetParent(player.moneyEloAnimator.transform, false);
                }
                // the chat's bubbles stand by the players, outside its panel (which hides when closed); a message's bubble
                // is kept when it hides, for the next message
                var chats = table.chats;
                foreach (var bubble in new Component[] { chats.leftPlayerMessage, chats.rightPlayerMessage, chats.observerMessage,
                    chats.leftPlayerEmoticon, chats.rightPlayerEmoticon, chats.observerEmoticon })
                {
                    bubble.transform.SetParent(table.transform, false);
                }
                chats.leftPlayerMessage.callout.destroyWhenHide = chats.rightPlayerMessage.callout.destroyWhenHide = chats.observerMessage.callout.destroyWhenHide = false;
            }

            var login = scene as Assets.Scripts.Scenes.Login.LoginScene;
            if (login != null)
            {
                Tabs(login.tabs, new[] { "tabLogin", "tabRegister" }, Child(scene, "login"), Child(scene, "register"));
            }

            // The shop's tabs, the lucky box's five boxes (each a button that opens it) and the invite button
            var shop = scene as Assets.Scripts.Scenes.Shop.ShopController;
            if (shop != null)
            {
                Tabs(shop.tabs, new[] { "tabAvatars", "tabWands" }, shop.lstAvatar.gameObject, shop.lstGameItem.gameObject);
            }
            var luckyBox = scene as Assets.Scripts.Scenes.Rewards.LuckyBoxController;
            if (luckyBox != null)
            {
                luckyBox.boxes = Enumerable.Range(1, 5).Select(i =>
                {
                    var box = Blank(scene, "box" + i).AddComponent<Assets.Scripts.Forms.uiToggle>();
                    box.gameObject.AddComponent<Button>().onClick.AddListener(() => luckyBox.OnBoxClicked(box));
                    return box;
                }).ToArray();
            }
            var invitation = scene as Assets.Scripts.Scenes.Rewards.FBInviteController;
            if (invitation != null)
            {
                Blank(scene, "btnInvite").AddComponent<Button>().onClick.AddListener(invitation.btnInvite_Clicked);
            }

            // The leaderboards' two tab bars (the boards; leading or rising) and the main hall's banner ad
            var top = scene as Assets.Scripts.Scenes.TopPlayers.TopPlayersController;
            if (top != null)
            {
                Tabs(top.tabMainCategories, new[] { "tabRichest", "tabActive", "tabCoTuong", "tabCoUp" });
                Tabs(top.tabSubCategories, new[] { "tabLeading", "tabRising" });
            }
            if (scene.SceneId == SceneIds.MainHall)
            {
                Blank(scene, "banner").AddComponent<AdmobController>();
            }
        }

        /// <summary>
        /// The shop's purchase dialog as its prefab gives it: the confirm button, which carries its label, buys the item.
        /// </summary>
        class PurchaseConfirmationPrefab : Assets.Scripts.Scenes.Shop.PurchaseComfirmationController
        {
            protected override void OnAwake()
            {
                btnConfirmedText.transform.SetParent(btnConfirmed.transform, false);
                btnConfirmed.onClick.AddListener(btnConfirm_Click);
            }
        }

        /// <summary>
        /// The payment dialog as its prefab gives it: a tab for each way to pay, and the carriers' toggles in one group
        /// (it opens before it wakes: it shows once its data has come).
        /// </summary>
        class PaymentPrefab : Assets.Scripts.Scenes.Payment.PaymentController
        {
            protected override void OnOpening()
            {
                Tabs(gameObject.AddComponent<Assets.Scripts.Scenes.Shared.Tabs.TabBase>(), new[] { "tabCard", "tabSms", "tabIap" },
                    Child(this, "Card"), Child(this, "Sms"), Child(this, "Iap"));
                Card.VTE.group = Card.VMS.group = Card.VNP.group = Child(this, "Card").AddComponent<ToggleGroup>();
                base.OnOpening();
            }
        }

        // A blank object of the scene file under parent
        static GameObject Blank(Component parent, string name)
        {
            var go = Engine.CreateBlank(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static GameObject Child(Component parent, string name)
        {
            return parent.transform.Find(name).gameObject;
        }

        /// <summary>
        /// What the Profile scene and the profile dialog's prefab hold around a profile page: its tabs (the personal
        /// info and the achievements), the items of its avatar and wand lists, the gender field's toggles (in its editor, one group).
        /// </summary>
        static void BuildProfile(Assets.Scripts.Scenes.Profile.ProfilePage page)
        {
            Tabs(page.tabs, new[] { "tabProfile", "tabAchievements" },
                Panel(page, "info", page.fldFullName, page.fldGender, page.fldEmail, page.fldBirthDate, page.fldHomeTown,
                    page.fldStatus, page.btnEdit, page.btnSave, page.lstAvatars, page.lstWands),
                Panel(page, "achievements", page.lblGame, page.lblElo, page.lblRank, page.lblWinCount, page.lblLoseCount,
                    page.lblDrawCount, page.lstTrophies));
            Items(page.lstAvatars, typeof(Assets.Scripts.Scenes.Profile.AvatarListItem));
            Items(page.lstWands, typeof(Assets.Scripts.Scenes.Profile.WandListItem));
            var gender = page.fldGender;
            var group = gender.edit.AddComponent<ToggleGroup>();
            foreach (var toggle in new[] { gender.chkMale, gender.chkFemale, gender.chkUnknown })
            {
                toggle.transform.SetParent(gender.edit.transform, false);
                toggle.group = group;
            }
        }

        /// <summary>
        /// A panel of the scene file that holds the parts.
        /// </summary>
        static GameObject Panel(Component parent, string name, params Component[] parts)
        {
            var panel = Blank(parent, name);
            foreach (var part in parts)
            {
                part.transform.SetParent(panel.transform, false);
            }
            return panel;
        }

        /// <summary>
        /// The item class a list's prefab carries (a list of a class that others of its kind share), given to the items
        /// already made from it too.
        /// </summary>
        static void Items(Assets.Scripts.Scenes.Shared.SimpleList.ListBase list, Type item)
        {
            for (int i = 0; i < list.layout.transform.childCount; i++)
            {
                list.layout.transform.GetChild(i).gameObject.AddComponent(item);
            }
            list.prefabItem.AddComponent(item);
        }

        /// <summary>
        /// A tab bar's buttons, each opening its panel (the scene file lists them and wires their clicks).
        /// </summary>
        static void Tabs(Assets.Scripts.Scenes.Shared.Tabs.TabBase bar, string[] names, params GameObject[] panels)
        {
            bar.panels = panels;
            bar.tabs = names.Select((name, index) =>
            {
                var button = Blank(bar, name).AddComponent<Button>();
                button.onClick.AddListener(() => bar.OpenTab(index));
                return button;
            }).ToArray();
        }

        /// <summary>
        /// Each start of the player loads the game anew: the game's objects that its static fields hold
        /// (the managers of Globals, the active scenes) are dropped, so that a process that starts the client
        /// twice (the tests) sees what a new player would.
        /// </summary>
        static void FreshDomain(Assembly game)
        {
            foreach (var type in game.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly && field.FieldType.Assembly == game)
                    {
                        field.SetValue(null, null);
                    }
                }
            }
        }
    }
}
