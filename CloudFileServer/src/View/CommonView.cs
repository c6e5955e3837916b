/*
 * Holds the shared header data for WPF bindings. The constructor reads Global.LoginUser once to
 * show and enable the logout button only when a user is logged in. CompanyName and UserName read
 * that user on each get and return null when no one is logged in. The two logout setters raise
 * PropertyChanged only when the value changes.
 */
using System.ComponentModel;
using System.Windows;

namespace CloudFileServer.View
{
    class CommonView : INotifyPropertyChanged
    {
        #region フィールド変数

        // ログアウトボタン表示
        Visibility isVisibilityLogout;

        // ログアウトボタン有効化
        bool isEnableLogout;

        #endregion
        public CommonView()
        {
            if (Global.LoginUser != null)
            {
                IsVisibilityLogout = Visibility.Visible;
            }
            else
            {
                // Hidden, unlike Collapsed, still keeps the button's space in the layout.
                IsVisibilityLogout = Visibility.Hidden;
            }

            // Both flags are set only here, so a later login or logout changes them only if a
            // caller uses the setters.
            IsEnableLogout = Global.LoginUser != null;
        }

        // タイトル
        public string Title { get; set; }
        // 会社名
        public string CompanyName
        {
            get
            {
                // No PropertyChanged is raised for this property, so a binding sees a new user
                // only when it reads the value again.
                if (Global.LoginUser != null)
                {
                    return Global.LoginUser.CompanyName;
                }
                return null;
            }
        }

        // ユーザー名
        public string UserName
        {
            get
            {
                if (Global.LoginUser != null)
                {
                    return Global.LoginUser.UserName;
                }
                return null;
            }
        }
        #region プロパティ

        // ログアウトボタン表示
        public Visibility IsVisibilityLogout
        {
            get
            {
                return isVisibilityLogout;
            }
            set
            {
                // Assigning the current value raises no event.
                if (value != isVisibilityLogout)
                {
                    isVisibilityLogout = value;
                    OnPropertyChanged("IsVisibilityLogout");
                }
            }
        }

        // ログアウトボタン有効化
        public bool IsEnableLogout
        {
            get
            {

                return isEnableLogout;
            }
            set
            {
                if (value != isEnableLogout)
                {
                    isEnableLogout = value;
                    OnPropertyChanged("IsEnableLogout");
                }
            }
        }

        #endregion

        #region INotifyPropertyChangedメンバ

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The name must match the property name exactly, or bound controls will not refresh.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
