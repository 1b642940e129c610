using System;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Функция обратного вызова, используемая при редактировании текста
    /// </summary>
    public interface WpfTextCallback
    {
        /// <summary>
        /// Выбор текста изменен
        /// </summary>
        void OnSelectionChanged();

        /// <summary>
        /// Текст изменен
        /// </summary>
        void OnTextChanged();

        /// <summary>
        /// Клавиша нажата
        /// </summary>
        void OnKeyDown(int Key);
        
        /// <summary>
        /// Клавиша мыши нажата
        /// </summary>
        void OnLButtonDown();

        /// <summary>
        /// Потеря фокуса
        /// </summary>
        void OnLostFocus(IntPtr Handle);

        /// <summary>
        /// Получение фокуса
        /// </summary>
        void OnGotFocus(IntPtr Handle);
    }
}
