using System;
using System.Windows;
using System.Windows.Input;

namespace Dorlalix.P5.WPF.Utils.Text
{
    /// <summary>
    /// Класс поддержки выполнения различных команд по редактированию Текста в Элементе визуализации типа объекта  <see cref="IInputElement"/>.
    /// </summary>
    /// <remarks>
    /// Данный класс является обёрткой для Команд работы с Текстом приложения.
    /// </remarks>
    public sealed class WpfEditorCommand
    {
		// Выполняет указанную команду <paramref name="command"/> в Элементе визуализации типа объекта  <paramref name="target"/>.
		public static void Execute(ApplicationCommand command, IInputElement target)
		{
			RoutedUICommand newId = null;
			switch (command)
			{
				case ApplicationCommand.apCopy:
					{
						newId = ApplicationCommands.Copy;
						break;
					}

				case ApplicationCommand.apPaste:
					{
						newId = ApplicationCommands.Paste;
						break;
					}

				case ApplicationCommand.apCut:
					{
						newId = ApplicationCommands.Cut;
						break;
					}

				case ApplicationCommand.apRedo:
					{
						newId = ApplicationCommands.Redo;
						break;
					}

				case ApplicationCommand.apUndo:
					{
						newId = ApplicationCommands.Undo;
						break;
					}

				case ApplicationCommand.apSelectAll:
					{
						newId = ApplicationCommands.SelectAll;
						break;
					}
			}

			if (ApplicationCommands.Paste.Equals(newId) && Clipboard.ContainsImage())
				return;

			newId.Execute(null, target);
		}
    }
}
