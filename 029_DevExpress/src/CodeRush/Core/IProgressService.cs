/*
 * Hands out progress visualizers, chosen either by VisualizerType or by a Type with an argument
 * array, with flags for running in the background and for becoming active. SetActive and IsActive
 * switch or query the active visualizer.
 */
using DevExpress.CodeRush.Common.Processing;
using System;

namespace DevExpress.CodeRush.Core {

  public interface IProgressService {
    bool SetActive(IProgressVisualizer visualizer);
    bool IsActive(IProgressVisualizer visualizer);
    IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType);
    IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground);
    IProgressVisualizer GetProgressVisualizer(VisualizerType visualizerType, bool inBackground, bool setActive);
    IProgressVisualizer GetProgressVisualizer(Type visualizerType, object[] args, bool inBackground, bool setActive);
  }
}
