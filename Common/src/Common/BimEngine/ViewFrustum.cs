/*
 * A camera view volume built from six planes, used for culling and clipping. SetFrustum stores
 * near-plane extents and near/far distances, either given directly or read back from an inverted
 * projection matrix. SetView then builds the camera basis, the eight corner points and the outward
 * plane normals with their offsets; SetFrustum alone does not rebuild the planes, so SetView must
 * follow it. Inside, OffsetInside, BBoxIntersecting and ClipPolygon all test points against these
 * six planes, where a dot with the normal above the plane offset means outside.
 */
using System;
using System.Collections.Generic;
using Calbedex.Shared.Geometry3D;

// ReSharper disable CheckNamespace

namespace Common.BimEngine
{
    public class ViewFrustum
    {
        /// <summary>
        /// Inside means fully within every plane, Outside means fully beyond at least one plane,
        /// and Intersecting means crossing a plane.
        /// </summary>
        public enum IntersectStatus { Inside, Outside, Intersecting };

        //ortho view values
        private double left;
        private double right;
        private double bottom;
        private double top;
        private double near;
        private double far;
        /// <summary>
        /// Ratio of far-plane extent to near-plane extent; the far corners are the near extents
        /// multiplied by it.
        /// </summary>
        private double nearfarscale;

        public Double3 eye;
        public Double3 lookat;
        public Double3 up;

        /// computed values
        private Double3 ntr, ntl, nbl, nbr, ftr, ftl, fbl, fbr;
        private Double3 normal_near, normal_far, normal_left, normal_right, normal_top, normal_bottom;
        /// <summary>
        /// Plane offsets: a point p is outside a plane when its normal dotted with p exceeds that
        /// offset.
        /// </summary>
        private double near_d, far_d, left_d, right_d, top_d, bottom_d;
        //temporary computation values
        private Double3 nforward, nup, nright;

        /// <summary>
        /// Only stores values; the planes are rebuilt by the next SetView.
        /// </summary>
        public void SetFrustum(double left, double right, double bottom, double top, double near, double far)
        {
            this.left = left;
            this.right = right;
            this.bottom = bottom;
            this.top = top;
            this.near = near;
            this.far = far;
            nearfarscale = far / near;
        }

        public void SetFrustum(Double4x4 proj)
        {
            // Unprojecting normalized device points gives view-space extents; NDC z 0 maps to the
            // near plane and z 1 to the far plane.
            var unproj = Double4x4.Invert(proj);

            double l = unproj.TransformCoordinate(new Double3(-1.0, 0.0, 0.0)).X;
            double r = unproj.TransformCoordinate(new Double3(1.0, 0.0, 0.0)).X;
            double b = unproj.TransformCoordinate(new Double3(0.0, -1.0, 0.0)).Y;
            double t = unproj.TransformCoordinate(new Double3(0.0, 1.0, 0.0)).Y;
            double n = unproj.TransformCoordinate(new Double3(0.0, 0.0, 0.0)).Z;
            double f = unproj.TransformCoordinate(new Double3(0.0, 0.0, 1.0)).Z;
            // The X of the left edge at NDC depth 1, used below to get the far-to-near scale.
            double nearCoefX = unproj.TransformCoordinate(new Double3(-1.0, 0.0, 1.0)).X;
            
            // A far depth that is NaN, not negative or beyond -1e10 is clamped to -1e10, and the
            // far extent is rescaled by similar triangles: l times f over n.
            if (!(f > -1e10) || !(f < 0.0))
            {
                f = -1e10;
                nearCoefX = l * f / n;
            }

            // View space looks down negative Z, so the depths are negated into positive distances.
            SetFrustum(l, r, b, t, -n, -f);

            // Replaces far / near set by the call above with the measured width ratio.
            nearfarscale = nearCoefX / l;
        }

        public void SetView(Double3 eye, Double3 lookat, Double3 up)
        {
            // When forward and up are almost parallel their cross product vanishes, so up is
            // nudged to keep the right vector defined.
            if (Double3.Cross(Double3.Normalize(lookat - eye), Double3.Normalize(up)).Length() < 0.0001)
            {
                up.X += 0.01;
            }
            this.eye = eye;
            this.lookat = lookat;
            this.up = up;
            this.UpdatePerspective();
        }

        /// <summary>
        /// Builds an orthonormal basis: right is forward cross up, and up is rebuilt as right cross
        /// forward so it is at right angles to forward.
        /// </summary>
        private void CalcNormalized()
        {
            nforward = lookat - eye;
            nforward.Normalize();
            nup = up;
            nup.Normalize();
            nright = Double3.Cross(nforward, nup);
            nright.Normalize();
            nup = Double3.Cross(nright, nforward);
            nup.Normalize();
        }

        private void UpdatePerspective()
        {
            CalcNormalized();

            // Near corners lie at distance near along forward, offset by the stored extents along
            // up and right.
            ntr = nforward * near + nup * top    + nright * right + eye;
            ntl = nforward * near + nup * top    + nright * left + eye;
            nbr = nforward * near + nup * bottom + nright * right + eye;
            nbl = nforward * near + nup * bottom + nright * left + eye;
            // Far corners lie at distance far, with the extents multiplied by nearfarscale.
            var loc_far = nforward * far + eye;
            ftr = loc_far + nup * nearfarscale * top    + nright* nearfarscale * right;
            ftl = loc_far + nup * nearfarscale * top    + nright * nearfarscale * left;
            fbr = loc_far + nup * nearfarscale * bottom + nright * nearfarscale * right;
            fbl = loc_far + nup * nearfarscale * bottom + nright * nearfarscale * left;

            normal_near = -nforward;
            normal_far = nforward;
            // Each side normal comes from two edges of that face; the tests treat a positive
            // signed distance as outside, so the normals face outward.
            normal_left = Double3.Cross(ftl - ntl, nbl - ntl);
            normal_left.Normalize();
            normal_right = Double3.Cross(nbr - ntr, ftr - ntr);
            normal_right.Normalize();
            normal_bottom = Double3.Cross(nbl - nbr, fbr - nbr);
            normal_bottom.Normalize();
            normal_top = Double3.Cross(ntr - ntl, ftl - ntl);
            normal_top.Normalize();

            // Both corners lie on the plane, so the two dots agree up to rounding; the larger one
            // is kept.
            near_d = Math.Max(Double3.Dot(normal_near, nbl), Double3.Dot(normal_near, ntr));
            far_d = Math.Max( Double3.Dot(normal_far, fbl), Double3.Dot(normal_far, ftr));
            left_d  = Math.Max( Double3.Dot(normal_left, nbl), Double3.Dot(normal_left, ftl));
            right_d = Math.Max( Double3.Dot(normal_right, nbr), Double3.Dot(normal_right, ftr));
            top_d = Math.Max(Double3.Dot(normal_top, ntl), Double3.Dot(normal_top, ftr));
            bottom_d = Math.Max(Double3.Dot(normal_bottom, nbl), Double3.Dot(normal_bottom, fbr));
        }

        /// <summary>
        /// A point exactly on a plane counts as inside.
        /// </summary>
        public bool Inside(Double3 point)
        {
            if (Double3.Dot(normal_near, point) > near_d)
            {
                return false;
            }
            if (Double3.Dot(normal_far, point) > far_d)
            {
                return false;
            }
            if (Double3.Dot(normal_left, point) > left_d)
            {
                return false;
            }
            if (Double3.Dot(normal_right, point) > right_d)
            {
                return false;
            }
            if (Double3.Dot(normal_top, point) > top_d)
            {
                return false;
            }
            if (Double3.Dot(normal_bottom, point) > bottom_d)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Tests against a volume grown by offset: each plane is shifted outward by offset along
        /// its normal before the signed-distance test.
        /// </summary>
        public bool OffsetInside(Double3 point, double offset)
        {
            if (Double3.Dot(normal_near, point-(nbr + normal_near*offset)) > 0)
            {
                return false;
            }
            if (Double3.Dot(normal_far, point-(fbr + normal_far*offset)) > 0)
            {
                return false;
            }

            // With a near distance above 5, the side planes are anchored at near corners;
            // otherwise the anchor is a blend of near and far corners chosen by the point's depth.
            if (Math.Abs(near) > 5.0)
            {
                if (Double3.Dot(normal_left, point - (nbl + normal_left*offset)) > 0)
                {
                    return false;
                }
                if (Double3.Dot(normal_right, point-(nbr + normal_right*offset)) > 0)
                {
                    return false;
                }
                if (Double3.Dot(normal_top, point-(ntr + normal_top*offset)) > 0)
                {
                    return false;
                }
                if (Double3.Dot(normal_bottom, point-(nbr + normal_bottom*offset)) > 0)
                {
                    return false;
                }
            }
            else
            {
                // Depth fraction: for example, near 1, far 101 and a point 51 from the eye give n
                // = 0.5, so the anchor is midway between the near and far corners.
                double n = ( point.Dist(eye) - near) / (far-near);//near = 0, far =1
                double fc = 1-n;
                if (Double3.Dot(normal_left, point-(fbl*(n)+nbl*fc + normal_left * (offset))) > 0)
                {
                    return false;
                }
                if (Double3.Dot(normal_right, point - (fbr * (n) + nbr * fc + normal_right * (offset))) > 0)
                {
                    return false;
                }
                if (Double3.Dot(normal_top, point-(ftr*(n)+ntr*fc + normal_top  * (offset)))    > 0)
                {
                    return false;
                }
                if (Double3.Dot(normal_bottom, point-(fbr*(n)+nbr*fc + normal_bottom  * (offset)))    > 0)
                {
                    return false;
                }
            }

            // For a finite far plane, a point beyond it is also measured against an edge of the
            // far face and rejected if farther than offset from that line.
            if (far < 1e3)
            {
                if (Double3.Dot(normal_far, point - fbr) > 0)
                {
                    // The edge starts as a single point, whose zero length skips the test; the
                    // side and top or bottom checks choose which far-face edge to use.
                    Double3 left1 = fbr;
                    Double3 left2 = fbr;
                    if (Double3.Dot(normal_left, point - fbl) > 0)
                    {
                        left1 = fbl;
                        left2 = ftl;
                    }
                    else if (Double3.Dot(normal_right, point - fbr) > 0)
                    {
                        left2 = ftr;
                    }

                    if (Double3.Dot(normal_top, point - ftl) > 0)
                    {
                        left1 = ftl;
                        left2 = ftr;
                    }
                    else if (Double3.Dot(normal_bottom, point - fbl) > 0)
                    {
                        left2 = fbl;
                    }

                    double len = left1.Dist(left2);
                    if (len > 0)
                    {
                        // Cross product length divided by edge length is the point's distance from
                        // the line through the edge.
                        double lambda = Double3.Cross(point - left1, point - left2).Length() / len;
                        if (lambda > offset)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the nearest and farthest box corner along each plane normal to classify the box.
        /// </summary>
        public IntersectStatus BBoxIntersecting(Double3 bbmin, Double3 bbmax)
        {
            bool intersecting = false;
            for (int i = 0; i < 6; i++)
            {
                Double3 normal = normal_near;
                double d = near_d;
                switch (i)
                {
                    case 1: normal = normal_far; d = far_d;     break;
                    case 2: normal = normal_top; d = top_d;     break;
                    case 3: normal = normal_bottom; d = bottom_d;   break;
                    case 4: normal = normal_left; d = left_d;   break;
                    case 5: normal = normal_right; d = right_d; break;
                }

                // The corner with the smallest dot along the normal; if even it lies beyond the
                // plane, the whole box does.
                Double3 pt = new Double3(normal.X < 0 ? bbmax.X : bbmin.X,
                                        normal.Y < 0 ? bbmax.Y : bbmin.Y,
                                        normal.Z < 0 ? bbmax.Z : bbmin.Z);
                if (normal.XYZ.Dot(pt) - d > 0)
                {
                    return IntersectStatus.Outside;
                }
                // bbmin + bbmax - pt is the opposite corner; if it lies beyond the plane, the box
                // crosses that plane.
                intersecting |= normal.XYZ.Dot(bbmin + bbmax - pt) - d > 0;
            }
            // Plane tests alone can call a box intersecting when it lies beyond a corner of the
            // volume, so for a finite frustum the eight corners are also checked against each box
            // face.
            if (far < 1e3 && intersecting)
            {
                // test if whole bbox is outside frustum when frustum is non-infinite
                Double3[] cubeGeometry = new[] { nbr, ntr, ntl, nbl, fbr, ftr, ftl, fbl };

                // If all eight frustum corners are beyond the same box face, the two do not
                // overlap.
                int numOut = 0;
                foreach (var coord in cubeGeometry)
                    if (coord.X > bbmax.X)
                        numOut++;
                if (numOut == 8)
                    return IntersectStatus.Outside;

                numOut = 0;
                foreach (var coord in cubeGeometry)
                    if (coord.X < bbmin.X)
                        numOut++;
                if (numOut == 8)
                    return IntersectStatus.Outside;

                numOut = 0;
                foreach (var coord in cubeGeometry)
                    if (coord.Y > bbmax.Y)
                        numOut++;
                if (numOut == 8)
                    return IntersectStatus.Outside;

                numOut = 0;
                foreach (var coord in cubeGeometry)
                    if (coord.Y < bbmin.Y)
                        numOut++;
                if (numOut == 8)
                    return IntersectStatus.Outside;

                numOut = 0;
                foreach (var coord in cubeGeometry)
                    if (coord.Z > bbmax.Z)
                        numOut++;
                if (numOut == 8)
                    return IntersectStatus.Outside;

                numOut = 0;
                foreach (var coord in cubeGeometry)
                    if (coord.Z < bbmin.Z)
                        numOut++;
                if (numOut == 8)
                    return IntersectStatus.Outside;
            }
            if (intersecting == false) return IntersectStatus.Inside;
            return IntersectStatus.Intersecting;
        }

        /// <summary>
        /// Clips a polygon against each plane in turn by walking edges from the last vertex to the
        /// first and keeping the parts on the inner side.
        /// </summary>
        public List<Double3> ClipPolygon(List<Double3> src)
        {
            for (int i = 0; i < 6; i++)
            {
                // Stops once fewer than three vertices remain, since no area is left.
                if (src.Count < 3)
                {
                    break;
                }

                Double3 normal = normal_near;
                double d = near_d;
                switch (i)
                {
                    case 1: normal = normal_far; d = far_d; break;
                    case 2: normal = normal_top; d = top_d; break;
                    case 3: normal = normal_bottom; d = bottom_d; break;
                    case 4: normal = normal_left; d = left_d; break;
                    case 5: normal = normal_right; d = right_d; break;
                }


                List<Double3> dest = new List<Double3>();

                Double3 p = src[src.Count - 1];
                double count = p.Dot(normal) - d;
                foreach (Double3 q in src)
                {
                    double countq = q.Dot(normal) - d;
                    // Only strictly opposite signs add a crossing point; a vertex exactly on the
                    // plane is kept without an added point.
                    if (Math.Sign(count) * Math.Sign(countq) < 0)
                    {
                        // Example: distances 2 and -2 give lerp 0.5, the midpoint of the edge.
                        double lerp = count / (count - countq);
                        dest.Add(p * (1.0 - lerp) + q * (lerp));
                    }
                    // Each vertex on or inside the plane is kept after any crossing point, which
                    // preserves the winding order.
                    if (countq <= 0.0)
                    {
                        dest.Add(q);
                    }
                    p = q;
                    count = countq;
                }

                src = dest;
            }
            // Results with fewer than three points come back empty; if the input already had fewer
            // than three, the caller's own list is cleared and returned.
            if (src.Count < 3)
            {
                src.Clear();
            }
            return src;
        }
    }
}
