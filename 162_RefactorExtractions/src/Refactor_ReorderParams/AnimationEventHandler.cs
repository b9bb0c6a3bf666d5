namespace Refactor_ReorderParams {
    /// <summary>
    /// Делегат события анимации мигания.
    /// </summary>
    public delegate void AnimationEventHandler(object sender, AnimationEventArgs ea);
} 
