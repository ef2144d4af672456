/*
 * Dims a UI element's draw calls to half alpha while the in-app purchase manager has pending
 * transactions, and sets them back to full alpha when it has none. The material colours are
 * written only when the condition changes. The subclass also dims while the manager offers no
 * purchasable items.
 */
using UnityEngine;

public class FadeWhileIAPManagerBusy : AlphaFadeIn
{
    /// <summary>
    /// Starts at -1, which matches neither 0 nor 1, so the first update always writes the alpha to
    /// the materials.
    /// </summary>
    private int lastCondition = -1;

    protected virtual bool Condition()
    {
        return InAppPurchaseManager.Get().CountPendingTransactions() > 0;
    }

    protected override bool UpdateAlphaValues()
    {
        int condition = Condition() ? 1 : 0;
        // Materials are touched only when the condition flips. On other frames nothing is written,
        // so any alpha set elsewhere in between stays as it is.
        if (lastCondition != condition)
        {
            if (condition == 1)
            {
                // Grey out
                foreach (Priralin.UIControl_DrawCall dc in allDrawCalls)
                {
                    GameObject drawCallGameObject = dc.GetGameObject();

                    // Draw calls that have no game object, renderer or material are skipped
                    // instead of failing the whole pass.
                    if (drawCallGameObject != null && drawCallGameObject.renderer != null && drawCallGameObject.renderer.material != null)
                    {
                        Color col = drawCallGameObject.renderer.material.color;
                        col.a = 0.5f;
                        drawCallGameObject.renderer.material.color = col;
                    }
                }
            }
            else
            {
                // Neutral out
                foreach (Priralin.UIControl_DrawCall dc in allDrawCalls)
                {
                    GameObject drawCallGameObject = dc.GetGameObject();

                    if (drawCallGameObject != null && drawCallGameObject.renderer != null && drawCallGameObject.renderer.material != null)
                    {
                        Color col = drawCallGameObject.renderer.material.color;
                        col.a = 1f;
                        drawCallGameObject.renderer.material.color = col;
                    }
                }
            }

            lastCondition = condition;
        }

        // Returns true on every call, whether or not anything changed.
        return true;
    }
}

public class FadeWhileIAPManagerBusyOrUnavailable : FadeWhileIAPManagerBusy
{
    protected override bool Condition()
    {
        // Also dims when the manager lists zero available items, for example before any item data
        // has been received.
        return InAppPurchaseManager.Get().CountPendingTransactions() > 0 || InAppPurchaseManager.Get().GetAvailableItemCount() == 0;
    }
}
