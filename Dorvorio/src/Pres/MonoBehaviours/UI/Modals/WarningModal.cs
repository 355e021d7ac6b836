/*
 * Shows a warning with confirm and cancel buttons. SetWarning opens the warning modal, sets the
 * text and binds both buttons again for that call.
 */
using System;
using Dorvorio.Pres.Theme;
using Dorvorio.Pres.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Modals
{
    public class WarningModal : ModalBase
    {
      public TMP_Text Warning;
      public Button Confirm;
      public Button Cancel;

      public override string ModalHeader => "Warning";
      public override Vector2 ModalSize { get; } = new (280, 220);

      /// <summary>
      /// Nothing is set up here, because SetWarning binds the buttons on each call.
      /// </summary>
      public override void Init()
      {
      }

      public void SetWarning(string message, Action onConfirm, Action onCancel = null)
      {
        MainCanvas.ModalsContainer.Open<WarningModal>();
        
        Warning.text = message;
        // Earlier callbacks are removed, so each warning runs only its own handlers.
        Confirm.onClick.RemoveAllListeners();
        Cancel.onClick.RemoveAllListeners();
        if (onConfirm != null)
        {
          Confirm.onClick.AddListener(() => onConfirm());
        }
        if (onCancel != null)
        {
          Cancel.onClick.AddListener(() => onCancel());
        }
        // Added after the callbacks, so a callback runs before the modal closes; either button
        // closes it.
        Confirm.onClick.AddListener(Close);
        Cancel.onClick.AddListener(Close);
      }

      public override void SetTheme(IUiStyle style)
      {
        foreach (var button in new[] { Confirm, Cancel })
        {
          button.StyleButton(style, SelectableStyle.Standard);
        }
        Warning.StyleText(TextType.Header2);
      }
    }
}
