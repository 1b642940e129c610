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
			RoutedUICommand routedCommand = null;
			// Maps the application command to the WPF routed command. Only these six values are
			// mapped.
			switch (command)
			{
				case ApplicationCommand.apCopy:
					{
						routedCommand = ApplicationCommands.Copy;
						break;
					}

				case ApplicationCommand.apPaste:
					{
						routedCommand = ApplicationCommands.Paste;
						break;
					}

				case ApplicationCommand.apCut:
					{
						routedCommand = ApplicationCommands.Cut;
						break;
					}

				case ApplicationCommand.apRedo:
					{
						routedCommand = ApplicationCommands.Redo;
						break;
					}

				case ApplicationCommand.apUndo:
					{
						routedCommand = ApplicationCommands.Undo;
						break;
					}

				case ApplicationCommand.apSelectAll:
					{
						routedCommand = ApplicationCommands.SelectAll;
						break;
					}
			}

			// Paste is skipped whenever the clipboard holds an image, even if it also holds text.
			if (ApplicationCommands.Paste.Equals(routedCommand) && Clipboard.ContainsImage())
				return;

			// The command parameter is null. The target is the element from which the command is
			// routed.
			routedCommand.Execute(null, target);
		}
    }
}
