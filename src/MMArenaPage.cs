/*
 * Builds a placeholder arena page that holds only a localized header and a back button to the
 * general page.
 */
using Alpha;
using UnityEngine;

/// <summary>
/// Страница с Аренной.
/// </summary>
public class MMArenaPage : MMPage
{
    void Awake()
    {
        CreateHeader(LangLibrary.GetText("Arena.Title"));

        KButton backButton = CreateBackButton();
        backButton.OnPressed += delegate(object sender, System.EventArgs e)
        {
            _mm.SwithToPage(MainMenuPages.General);
        };
    }
}
