/*
 * A plain class, not a component, whose one method closes the running application.
 */
using UnityEngine;
using DG.Tweening;
public class ExitGame {
    public void exitGame() {
        Application.Quit();
    }
}
