namespace Assets.Scripts.Unity
{
    using UnityEngine;

    /// <summary>
    /// Lớp mở rộng tính năng cho Application của Unity.
    /// </summary>
	public static class ExApplication
	{
        /// <summary>
        /// Thuộc tính cho biết người dùng có đang ở mode Edit hay không (Not Playing).
        /// </summary>
        public static bool IsEditMode
        {
            get
            {
                // True only inside the editor while not playing. It is always false in a built
                // player.
                return Application.isEditor && !Application.isPlaying;
            }
        }
	}
}
