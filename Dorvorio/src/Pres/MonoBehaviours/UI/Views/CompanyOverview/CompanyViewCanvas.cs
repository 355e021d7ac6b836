/*
 * Switches between the main UI canvas and this company view canvas by fading their CanvasGroups
 * with DOTween and swapping sorting orders. Init must run first, because it caches the main canvas
 * and this canvas's group and starts this canvas invisible and non-interactive. TurnOnCompanyView
 * sets up the overview panel and brings this canvas to the front. TurnOffCompanyView reverses the
 * switch without disabling this canvas.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Models.NPD.Companies;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Canvases;
using Dorvorio.Pres.Theme;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Views.CompanyOverview
{
    public class CompanyViewCanvas : CanvasBase
    {
        [SerializeField] private CompanyOverviewPanel _companyOverviewPanel;

        /// <summary>
        /// Passed to DOFade as the tween duration, so a larger value makes the fade slower.
        /// </summary>
        [SerializeField] private float _fadeSpeed = 2f;

        private Canvas _mainCanvas;
        private CameraManager _cameraManager;
        private CanvasGroup _canvasGroup;

        public void Init()
        {
            _mainCanvas = Singleton<UiManager>.Instance.Canvases.MainCanvas.GetComponent<Canvas>();
            _cameraManager = FindObjectOfType<CameraManager>();
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 0;
            _canvasGroup.interactable = false;

            // Makes sure the overview panel is active when TurnOnCompanyView calls its Init.
            if (!_companyOverviewPanel.gameObject.activeSelf)
            {
                _companyOverviewPanel.gameObject.SetActive(true);
            }
            
        }
        
        /// <summary>
        /// Theme changes have no effect here; the overview panel applies the theme itself in Init.
        /// </summary>
        protected override void SetTheme(IUiStyle style)
        {
        }

        public void TurnOnCompanyView(List<ICompany> companies)
        {
            _canvasGroup.interactable = true;

            var thisCanvas = GetComponent<Canvas>();
            // Order 2 puts this canvas above the main canvas, which is set to 0 below.
            thisCanvas.sortingOrder = 2;
            _companyOverviewPanel.Init(companies);
            
            var mainCanvasGroup = _mainCanvas.GetComponent<CanvasGroup>();
            // The main canvas stops taking raycasts and clicks at once, while its fade out lasts
            // _fadeSpeed.
            mainCanvasGroup.blocksRaycasts = false;
            mainCanvasGroup.DOFade(0, _fadeSpeed); // Hide main canvas
            mainCanvasGroup.interactable = false;
            _mainCanvas.sortingOrder = 0;
            
            
            _canvasGroup.blocksRaycasts = true;
            // Turning off only fades this canvas and lowers its order; it never disables it, so it
            // stays enabled after the first switch on.
            _canvasGroup.GetComponent<Canvas>().enabled = true;
            _canvasGroup.DOFade(1, _fadeSpeed);
        }

        public void TurnOffCompanyView()
        {
            var mainCanvasGroup = _mainCanvas.GetComponent<CanvasGroup>(); // fade in main canvas
            mainCanvasGroup.blocksRaycasts = true;
            mainCanvasGroup.DOFade(1, _fadeSpeed);
            mainCanvasGroup.interactable = true;
            // Order 1 for the main canvas and -1 for this one put the main canvas back in front.
            _mainCanvas.sortingOrder = 1;
            
            _canvasGroup.blocksRaycasts = false;
            _canvasGroup.DOFade(0, _fadeSpeed);
            _canvasGroup.interactable = false;
            
            var thisCanvas = GetComponent<Canvas>();
            thisCanvas.sortingOrder = -1;
        }
    }
}
